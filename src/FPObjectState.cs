/// <summary>
/// One pseudo-state of a stage object: the method its Update runs each frame.
/// </summary>
public delegate void FPObjectState();
