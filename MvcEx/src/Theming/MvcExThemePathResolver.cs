/*
 * Maps a theme file path to the same file inside the active theme and turns the result into a URL.
 * ResolveThemeFileLocation finds which theme folder the given path sits in and keeps the subpath
 * below that theme. It then looks for the same file under the active theme, returning an
 * application-relative path when it exists and the input unchanged otherwise.
 * TidyLinkedResourcePath then roots that path at the application's virtual path.
 */
using System;
using System.Linq;
using System.Web;
using System.IO;

namespace MvcEx.Theming
{
    public static class MvcExThemePathResolver
    {
        public static string ResolveThemeFileLocation(string currentTheme, string themeDirectoryName, HttpContextBase context, string themeFilePath)
        {
            //if the theme path doesn't contain the theme directory, we can't resolve it
            if (!themeFilePath.Contains(themeDirectoryName))
            {
                return themeFilePath;
            }

            // Both paths come from Server.MapPath, so the climb below compares physical folders.
            string fullPageFilePath = CalculateFullThemeFilePath(context, themeFilePath);
            string fullThemePath = CalculateFullThemePath(context);

            string filename = Path.GetFileName(themeFilePath);

            DirectoryInfo currentDirectory = new DirectoryInfo(fullPageFilePath);
            DirectoryInfo parentDirectory = new DirectoryInfo(fullPageFilePath);
            DirectoryInfo themeDirectory = new DirectoryInfo(fullThemePath);
            // Climbs from the file's folder until its parent is the themes folder, which leaves
            // parentDirectory on the theme folder itself, such as themes\default for a file in
            // themes\default\shop. The FullName comparison is exact and case-sensitive.
            while (parentDirectory.Parent != null && parentDirectory.Parent.FullName != themeDirectory.FullName)
            {
                parentDirectory = parentDirectory.Parent;
            }

            // Reaching a drive root means the file wasn't under the themes folder, even though its
            // path contained the folder name.
            if (parentDirectory.Parent == null)
            {
                return themeFilePath;
            }
            // The remainder is the subpath inside that theme, for example "themes\default\shop"
            // gives "shop"; both separators are trimmed, so it never stays rooted.
            string themeSubPath = currentDirectory.FullName.Replace(parentDirectory.FullName, "");
            themeSubPath = themeSubPath.Trim('\\', '/');

            string searchpath = Path.Combine(themeSubPath, filename);

            string themePath = Path.Combine(fullThemePath, currentTheme);
            string fullSearchPath = Path.Combine(themePath, searchpath);

            // A found file returns a path relative to the application root; otherwise the original
            // path comes back and the default file is used.
            if (File.Exists(fullSearchPath))
            {
                return CreateRelativePath(context, fullSearchPath);
            }

            return themeFilePath;
        }

        private static string CreateRelativePath(HttpContextBase context, string fullSearchPath)
        {
            string appRoot = context.Server.MapPath("~/");

            var appRootDir = new DirectoryInfo(appRoot).FullName;

            // Removing the physical application root leaves a path relative to it, in file-system
            // form.
            var relativePath = fullSearchPath.Replace(appRootDir, "");

            return relativePath;
        }

        public static string TidyLinkedResourcePath(HttpContextBase context, string relativePath)
        {
            // ApplicationPath is "/" at the site root, and otherwise a path without a trailing
            // slash such as "/app". A leading "~" goes too, as it does in "~/themes/default/x.css".
            relativePath = relativePath.TrimStart('~', '/', '\\');
            relativePath = relativePath.Replace('\\', '/');

            // Example: "themes\blue\site.css" becomes "/themes/blue/site.css" at the site root and
            // "/app/themes/blue/site.css" under ApplicationPath "/app".
            if (context.Request.ApplicationPath == "/")
            {
                return string.Format("/{0}", relativePath);
            }

            return string.Format("{0}/{1}", context.Request.ApplicationPath, relativePath);
        }

        private static string CalculateFullThemePath(HttpContextBase context)
        {
            return context.Server.MapPath(Path.Combine("~/", Configuration.MvcExConstants.THEME_DIRECTORY));
        }

        private static string CalculateFullThemeFilePath(HttpContextBase context, string themeFilePath)
        {
            return context.Server.MapPath(Path.GetDirectoryName(themeFilePath));
        }
    }
}
