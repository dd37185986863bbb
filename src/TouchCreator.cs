/// <summary>
/// A touch made by code; InputHelper keeps the last one.
/// </summary>
public class TouchCreator {
}
