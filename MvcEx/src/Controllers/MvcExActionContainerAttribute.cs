/*
 * Marks a class as a source of actions for the controller it names; the name "shared" matches
 * every controller.
 */
using System;
using System.Web.Mvc;

namespace MvcEx.Controllers
{
  public class MvcExActionContainerAttribute : Attribute
  {
    public string ControllerName { get; set; }

    public MvcExActionContainerAttribute(string name)
    {
      this.ControllerName = name;
    }
  }
}
