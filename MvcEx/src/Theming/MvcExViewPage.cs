using System;
using System.Web.Mvc;
using System.Web;

namespace MvcEx.Theming
{
    /// <summary>
    /// View page that swaps its master page for the active theme's version of the same file when
    /// one exists.
    /// </summary>
    public class MvcExViewPage<T> : ViewPage<T> where T : class
    {
        protected override void OnPreInit(EventArgs e)
        {
            string masterFile = this.MasterPageFile;

            // Pages with no master page are left as they are.
            if (!string.IsNullOrEmpty(masterFile))
            {
                var httpContext = new HttpContextWrapper(Context);

                // The resolver returns a path without a leading "~/" when the theme file is found
                // and the original path when not, which is then kept as it is.
                string themedMasterFile = MvcExThemePathResolver.ResolveThemeFileLocation(MvcExThemeSystem.ThemeSelector.GetActiveTheme(),
                                                                                          Configuration.MvcExConstants.THEME_DIRECTORY,
                                                                                          httpContext,
                                                                                          masterFile);
                this.MasterPageFile = themedMasterFile == masterFile ? masterFile : string.Format("~/{0}", themedMasterFile);
            }
            // The master page file may only be changed before the base PreInit step runs.
            base.OnPreInit(e);
        }

    }

    /// <summary>
    /// Non-generic form for pages without a typed model.
    /// </summary>
    public class MvcExViewPage : MvcExViewPage<object>
    {

    }
}
