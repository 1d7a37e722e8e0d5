/*
 * Renders a partial by name; when the current controller has a public method of that name, it is
 * invoked without arguments and its result becomes the partial's model.
 */
using System.Web.Mvc;
using System.Web.Mvc.Html;
using System.Reflection;

namespace MvcEx.Partials
{
  public static class PartialActionHelper
  {
    public static void RenderDynamicPartial(this HtmlHelper helper, string name)
    {
      MethodInfo mi = helper.ViewContext.Controller.GetType().GetMethod(name);
      if (mi == null)
      {
        helper.RenderPartial(name);
      }
      else
      {
        object model = mi.Invoke(helper.ViewContext.Controller, null);
        helper.RenderPartial(name, model);
      }
    }
  }
}
