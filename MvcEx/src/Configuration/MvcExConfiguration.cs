using System.Xml.Serialization;

namespace MvcEx.Configuration
{
  [XmlRoot("Configuration")]
  public class MvcExConfiguration
  {
    //Configuration Id - to allow inject configuration selector to select active config
    [XmlAttribute("id")]
    public string Id { get; set; }
    //default theme
    [XmlAttribute("theme")]
    public string Theme { get; set; }
    //Global display name for configuration - can be used in administration UI
    [XmlAttribute("displayName")]
    public string DisplayName { get; set; }

    //component names which are marked for inclusion in view, controller and other
    //configurations
    [XmlArray("Modules")]
    [XmlArrayItem("Module")]
    public MvcExConfigurationModule[] Modules { get; set; }
  }

  /// <summary>
  /// Lists one assembly name of a module, read from the name attribute.
  /// </summary>
  public class MvcExModuleAssembly
  {
    [XmlAttribute("name")]
    public string Name { get; set; }
  }

  /// <summary>
  /// Names a module by its name attribute. The view engine uses it as a folder name under the
  /// module root.
  /// </summary>
  public class MvcExConfigurationModule
  {
    [XmlAttribute("name")]
    public string Name { get; set; }
  }
}
