namespace AldeFen.Processing.Batch
{
  using AldeFen.Processing.Settings;

  /// <summary>
  /// Being a struct, each assignment or argument pass copies the whole value, so setting a property
  /// on a copy leaves the original unchanged.
  /// </summary>
  public struct CustomSettings
  {
    #region Nested Types

    /// <summary>
    /// The values are numbered explicitly, so reordering the members keeps each name's integer
    /// value.
    /// </summary>
    public enum SettingsType
    {
      BuiltInPreset = 0,
      CustomPreset = 1,
      CustomSettings = 2,
    }

    #endregion

    #region Public Members

    public XmpSettings Settings { get; set; }

    public string Name { get; set; }
    public string CustomSettingsFileName { get; set; }
    public string FileName { get; set; }

    public int ProcessingMethod { get; set; }
    public SettingsType Type { get; set; }

    /// <summary>
    /// Returns Name unchanged, so a default instance yields null.
    /// </summary>
    public override string ToString()
    {
      return this.Name;
    }

    #endregion
  }
}
