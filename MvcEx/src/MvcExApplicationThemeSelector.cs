/*
 * Gives the theme system the Theme of the application's active configuration, read afresh on each
 * call.
 */
using MvcEx.Theming;

namespace MvcEx
{
  public class MvcExApplicationThemeSelector : IMvcExThemeSelector
  {
    private IMvcExApplication mApplication;

    public MvcExApplicationThemeSelector(IMvcExApplication application)
    {
      this.mApplication = application;
    }

    public string GetActiveTheme()
    {
      return mApplication.GetActiveConfiguration().Theme;
    }
  }
}
