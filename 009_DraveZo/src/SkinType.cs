namespace DraveZo
{
    /// <summary>
    /// Look of a skinned resource dictionary; the name is part of the dictionary's file name.
    /// </summary>
    public enum SkinType
    {
        Green,
        Blue_Screen_White_Text_Small,
        Standard,
        SBSDK
    }
}
