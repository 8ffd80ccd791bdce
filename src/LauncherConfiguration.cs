/*
 * Holds the launcher's fixed settings. The manifest, signature and file download addresses are
 * built once, when the type loads, from the UpdateUrl app setting or its fallback. The relative
 * paths are resolved under the launcher folder by LauncherForm.FullPath, and the remaining
 * addresses are opened by the link buttons.
 */
using System.Configuration;

namespace IxneMex.Launcher {
internal static class LauncherConfiguration
{
    /// <summary>
    /// The UpdateUrl setting of the launcher's config file; the three addresses below lie under it.
    /// </summary>
    private static readonly string UpdateUrl = ConfigurationManager.AppSettings["UpdateUrl"] ?? "https://game-portal.example/Update";

    public static readonly string ManifestUrl = UpdateUrl + "/manifest.json";

    public static readonly string ManifestSignatureUrl = UpdateUrl + "/manifest.sig";

    /// <summary>
    /// Ends with a slash, which DownloadFileAsync trims before appending a file's relative path, so
    /// the base works either way.
    /// </summary>
    public static readonly string FilesBaseUrl = UpdateUrl + "/Files/";

    public const string MainExecutable = "Main.exe";

    public const string LocalVersionFile = "Data/Launcher/version.dat";

    public const string AudioSettingsFile = "Data/Launcher/audio.dat";

    public const string UpdaterExecutable = "IxneMexUpdater.exe";

    public const string UpdatePlanFile = "Data/Launcher/update-plan.json";

    public const string WebsiteUrl = "https://game-portal.example";

    public const string DiscordUrl = "https://discord.com";

    public const string RankingUrl = "https://game-portal.example/rankings/resets/";

    public const string WhatsAppUrl = "https://web.whatsapp.com";
}
}
