/*
 * Returns the controller builder currently in use.
 */
using System.Reflection.Emit;
using System.Web.Mvc;
using System.Linq.Expressions;
using System.Dynamic;

namespace MvcEx.Controllers
{
  public interface IMvcExControllerBuilderSelector
  {
    IMvcExControllerBuilder GetActiveBuilder();
  }
}
