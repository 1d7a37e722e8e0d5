/*
 * Holds the virtual root under which module folders sit and the ordered module names the view
 * engine searches. Components returns a copy, and the engine tries the last registered name first.
 */
using System.Collections.Generic;
using System.Linq;

namespace MvcEx.Views
{
	public class MvcExViewEngineConfiguration 
  {
    private string mRoot;
    private List<string> mComponents = new List<string>();

    public string[] Components
    {
      get { return mComponents.ToArray(); }
    }

    public string Root
    {
      get { return mRoot; }
    }

    public MvcExViewEngineConfiguration(string root)
    {
      this.mRoot = root;
    }

    public void RegisterComponent(string component)
    {
      mComponents.Add(component);
    }

    public void UnregisterComponent(string component)
		{
      mComponents.Remove(component);
		}
  }
}
