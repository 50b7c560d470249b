/*
 * Three migration choices: none, ask first, or migrate automatically.
 */
namespace BelraVex.Atlas.AtlasUILibrary.Services
{
    public enum MigrationOption
    {
        NoMigrate = 0,
        AskMigrate = 1,
        AutoMigrate = 2
    }
}
