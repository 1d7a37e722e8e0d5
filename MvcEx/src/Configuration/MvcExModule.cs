/*
 * Describes a module read from XML, with its name and assemblies; Id is not serialized, and
 * Assemblies starts empty rather than null.
 */
using System.Xml.Serialization;

namespace MvcEx.Configuration
{
  [XmlRoot("Module")]
  public class MvcExModule
  {
    [XmlIgnore()]
    public string Id { get; internal set; }
    [XmlAttribute("name")]
    public string Name { get; set; }

    [XmlArray("Assemblies")]
    [XmlArrayItem("Assembly")]
    public MvcExModuleAssembly[] Assemblies { get; set; }

    public MvcExModule()
    {
      this.Assemblies = new MvcExModuleAssembly[0];
    }
  }
}
