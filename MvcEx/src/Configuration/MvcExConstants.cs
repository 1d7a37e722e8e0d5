/*
 * Fixed folder and file names that the configuration scan joins to the base directory.
 * THEME_DIRECTORY also names the folder under the application root that theme paths are resolved
 * against.
 */
namespace MvcEx.Configuration
{
    public static class MvcExConstants
    {
        public static string THEME_DIRECTORY
        {
            get 
            {
                return "themes";
            }
        }

        public static string MODULE_DIRECTORY
        {
            get
            {
                return "site";
            }
        }

        public static string CONFIG_DIRECTORY
        {
            get
            {
                return "configurations";
            }
        }

        public static string MODULE_CONFIG_FILENAME
        {
            get
            {
                return "manifest.xml";
            }
        }
    }
}
