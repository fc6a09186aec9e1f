/// <summary>
/// What an exit asks of the door placed where it joins another block. ANY leaves it to the level
/// creator; a FORCE on either side of a join wins over a NO_DOOR on the other.
/// </summary>
public enum eDoorRequirements
{
    ANY = 0,
    FORCE,
    NO_DOOR
}
