/*
 * Converts the interface language between the managed MLanguageType enum and c.Module1's
 * LanguageType, in both directions.
 */
namespace SYNEVAN {
    public class Configuration
    {
        public static void setLanguageType(MLanguageType type) {
            switch (type) {
            case MLanguageType.MChinese:
                c.Module1.setLanguageType(c.LanguageType.Chinese);
                break;
            case MLanguageType.MEnglish:
                c.Module1.setLanguageType(c.LanguageType.English);
                break;
            // Any value other than the two known languages falls back to Chinese. getLanguageType
            // below uses the same fallback for the reverse direction.
            default:
                c.Module1.setLanguageType(c.LanguageType.Chinese);
                break;
            }
        }
        public static MLanguageType getLanguageType() {
            switch (c.Module1.getLanguageType()) {
            case c.LanguageType.Chinese:
                return MLanguageType.MChinese;
            case c.LanguageType.English:
                return MLanguageType.MEnglish;
            default:
                return MLanguageType.MChinese;
            }
        }
    }
}
