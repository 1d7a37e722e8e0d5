/*
 * HtmlHelper extension methods that emit link and script tags for theme files. The theme variants
 * swap a default file for the active theme's copy when one exists, then turn the path into a URL
 * rooted at the application. The module variants return an empty string.
 */
using System.Web.Mvc;

namespace MvcEx.Theming
{
    public static class MvcExHtmlHelpers
    {
        /// <summary>
        /// Always empty, so calling it in a view writes nothing.
        /// </summary>
        public static string IncludeModuleCss(this HtmlHelper helper)
        {
            return string.Empty;
        }

        public static string IncludeModuleScript(this HtmlHelper helper)
        {
            return string.Empty;
        }

        //loop through active theme and insert resource, or by default file
        public static string IncludeThemeCss(this HtmlHelper helper, string defaultFile)
        {
            // Example: defaultFile "~/themes/default/site.css" with active theme "blue" becomes
            // the themes/blue/site.css path when that file exists, and stays the default
            // otherwise.
            string path = MvcExThemePathResolver.ResolveThemeFileLocation(MvcExThemeSystem.ThemeSelector.GetActiveTheme(),
                                                                          Configuration.MvcExConstants.THEME_DIRECTORY,
                                                                          helper.ViewContext.HttpContext,
                                                                          defaultFile);
            path = MvcExThemePathResolver.TidyLinkedResourcePath(helper.ViewContext.HttpContext, path);

            // Ends with CRLF, so consecutive includes each sit on their own line in the page
            // source.
            return string.Format("<link rel=\"Stylesheet\" type=\"text/css\" href=\"{0}\" />\r\n", path);
        }

        //loop through active theme and insert resource, or by default file
        public static string IncludeThemeJs(this HtmlHelper helper, string defaultFile)
        {
            string path = MvcExThemePathResolver.ResolveThemeFileLocation(MvcExThemeSystem.ThemeSelector.GetActiveTheme(),
                                                                          Configuration.MvcExConstants.THEME_DIRECTORY,
                                                                          helper.ViewContext.HttpContext, 
                                                                          defaultFile);
            path = MvcExThemePathResolver.TidyLinkedResourcePath(helper.ViewContext.HttpContext, path);

            return string.Format("<script type=\"text/javascript\" src=\"{0}\"></script>\r\n", path);
        }
    }
}
