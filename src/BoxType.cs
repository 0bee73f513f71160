/*
 * Kind of merger box on a slot; None stands for a merger standing without a box.
 */
public enum BoxType
{
    None,
    Normal,
    Free,
    Surprise
}
