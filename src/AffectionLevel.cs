/// <summary>
/// Five ordered levels, Level1 to Level4 then Max, numbered 0 to 4.
/// </summary>
public enum AffectionLevel
{
    Level1,
    Level2,
    Level3,
    Level4,
    Max
}
