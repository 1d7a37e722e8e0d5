/*
 * Keeps one process-wide theme selector in a static property; MvcExApplication.Create sets it.
 */
namespace MvcEx.Theming
{
  public static class MvcExThemeSystem
  {
    private static IMvcExThemeSelector sThemeSelector;

    public static IMvcExThemeSelector ThemeSelector 
    { 
      get { return sThemeSelector;}
      set { sThemeSelector = value;}
    }
  }

  public interface IMvcExThemeSelector
  {
    string GetActiveTheme();
  }
}
