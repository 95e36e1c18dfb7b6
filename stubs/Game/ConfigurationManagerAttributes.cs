// Stand-in for the settings-editor tag class that plug-ins put in a config description's tags (global namespace).
public sealed class ConfigurationManagerAttributes
{
    /// <summary>Only the server may set this value; the helper library hands it to clients.</summary>
    public bool IsAdminOnly;
}
