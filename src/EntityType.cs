/// <summary>
/// Entity kinds; NONE is -1, so MINE is 0, STRUCTURE 1.
/// </summary>
public enum EntityType {
    NONE = -1,
    MINE,
    STRUCTURE
}
