/*
 * Collects the assemblies a controller builder searches for action containers, and an identifier
 * placed in its dynamic assembly names. Assemblies returns a new array, so later registrations
 * don't reach a builder already made.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvcEx.Controllers
{
  public class MvcExControllerBuilderConfiguration
  {
    private List<Assembly> mAssemblies = new List<Assembly>();

    public string BuilderIdentifier { get; set; }

    public Assembly[] Assemblies
    {
      get
      {
        return mAssemblies.ToArray();
      }
    }

    public void RegisterAssembly(Assembly assembly)
    {
      mAssemblies.Add(assembly);
    }

    public void UnregisterAssembly(Assembly assembly)
    {
      mAssemblies.Remove(assembly);
    }
  }
}
