/*
 * Constants for the plugin's id, display name and version.
 */
namespace MultiTerminal;

public static class MyPluginInfo
{
    public const string PLUGIN_GUID = "MultiTerminal";
    public const string PLUGIN_NAME = "MultiTerminal";
    public const string PLUGIN_VERSION = "1.0.0";
}
