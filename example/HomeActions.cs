using System.Web.Mvc;
using MvcEx.Controllers;

namespace MvcEx.Example
{
  /// <summary>
  /// Built by StructureMap for HomeActions' constructor.
  /// </summary>
  public class Greeter
  {
    public string Greet(string name)
    {
      return string.Format("Hello, {0}!", name);
    }
  }

  /// <summary>
  /// The actions of the controller "home".
  /// </summary>
  [MvcExActionContainer("home")]
  public class HomeActions : MvcExActionContainer
  {
    private Greeter mGreeter;

    public HomeActions(Greeter greeter)
    {
      mGreeter = greeter;
    }

    public ActionResult Index(string id)
    {
      ViewData["Greeting"] = mGreeter.Greet(id);
      return View();
    }
  }
}
