/*
 * Action containers and a base controller that the tests load from this assembly. The "home"
 * container takes a Greeter through its constructor, and its Menu method returns plain data rather
 * than an ActionResult. The "shared" container returns each kind of result and renames one action.
 * TestBaseController offers the factory a base type with a parameterless constructor and one that
 * takes a container.
 */
using System.Web.Mvc;
using MvcEx.Controllers;

namespace MvcEx.Tests
{
  /// <summary>
  /// A concrete class that StructureMap builds for HomeActions' constructor.
  /// </summary>
  public class Greeter
  {
    public string Greet(string name)
    {
      return "Hello, " + name;
    }
  }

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

    /// <summary>
    /// Limited to POST, so ControllerTests, whose requests are always GET, expects FindAction to
    /// miss Save.
    /// </summary>
    [AcceptVerbs(HttpVerbs.Post)]
    public ActionResult Save(string id)
    {
      return Content("saved " + id);
    }

    /// <summary>
    /// ViewTests renders this array as the model of the "Menu" partial, giving "Home,About".
    /// </summary>
    public string[] Menu()
    {
      return new[] { "Home", "About" };
    }
  }

  [MvcExActionContainer("shared")]
  public class SharedActions : MvcExActionContainer
  {
    public ActionResult Ping()
    {
      return Content("pong", "text/plain");
    }

    public ActionResult Show(string id)
    {
      return View("show", (object)id);
    }

    public ActionResult Go(string id)
    {
      return RedirectToAction("Show", new { id = id });
    }

    /// <summary>
    /// The action is found under "json", not under the method name "Data".
    /// </summary>
    [ActionName("json")]
    public ActionResult Data(string id)
    {
      return Json(id);
    }
  }

  public class TestBaseController : MvcExController
  {
    public TestBaseController()
    {
    }

    public TestBaseController(IIocContainer container) : base(container)
    {
    }
  }
}
