/*
 * The program version and the title built from it for export headers.
 */
namespace ZalleDor
{
    public static class Constants
    {
        public const string ProgramVersion = "1.0";
        public const string FullTitle = "FENVIDEX's ARRL November Sweepstakes Contest Log " + ProgramVersion;
    }
}
