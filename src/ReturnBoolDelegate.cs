/// <summary>
/// Answers whether the caller may go on, e.g. whether a message screen closes.
/// </summary>
public delegate bool ReturnBoolDelegate();
