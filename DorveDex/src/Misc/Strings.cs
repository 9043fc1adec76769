namespace DorveDex.Misc
{
    /// <summary>
    /// The program's fixed strings that are not shown to the user. It holds none yet: the shown
    /// texts are in DynamicText.
    /// </summary>
    public static class Strings
    {
    }
}
