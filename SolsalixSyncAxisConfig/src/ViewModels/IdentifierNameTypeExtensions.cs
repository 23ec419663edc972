using Solsalix.SyncAxisConfig.Model.Entities;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// Tells what is connected to a board head: one of the scanners, the stage, or nothing (NONE).
    /// </summary>
    public static class IdentifierNameTypeExtensions
    {
        public static bool IsScanner(this IdentifierNameType name)
        {
            return name != IdentifierNameType.NONE && name != IdentifierNameType.Stage;
        }

        public static bool Istage(this IdentifierNameType name)
        {
            return name == IdentifierNameType.Stage;
        }
    }
}
