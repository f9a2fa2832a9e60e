/*
 * Supplies the enterprise service library with the owner identity, connection name, endpoint and
 * sign-on code it asks for through its three owner interfaces. Most values are fixed or passed in
 * at construction; only EndPoint does work, reading an XML file under the application directory
 * into _ConfigFile on every access and returning its MESDK root URL, or an empty string on any
 * failure.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace BraveLix
{
  [Guid("9E92D7C6-EFD3-419A-A46D-9A3E1D84724B")]
  class EnterpriseServiceOwner : EntServiceAppLib.IEntServiceOwner, EntServiceAppLib.IEndPointProvider, EntServiceAppLib.ISSOCodeProvider
  {
    private string AppDir = string.Empty;
    private string CodeString = string.Empty;

    /// <summary>
    /// app_dir is the base for the endpoint file path, and code_string is returned unchanged by
    /// SSOCode.
    /// </summary>
    public EnterpriseServiceOwner(string app_dir, string code_string)
    {
      AppDir = app_dir;
      CodeString = code_string;
    }

    public System.Guid ApplicationId
    {
      get { return AppId; }
    }

    public string ConnectionId
    {
      get { return "EnterpriseDesktopConnection"; }
    }

    public string Name
    {
      get { return "[MAGNET CADOn]"; }
    }

    public string EndPoint
    {
      get
      {
        try
        {
          // With AppDir "C:\App" this reads "C:\App\tpsdata\enterprise\EnterpriseRPC.xml".
          string config_file = Path.Combine(AppDir, "tpsdata\\enterprise\\EnterpriseRPC.xml");
          XmlSerializer serializer = new XmlSerializer(typeof(_ConfigFile));
          _ConfigFile objs;
          using (StreamReader reader = new StreamReader(config_file))
            objs = (_ConfigFile)serializer.Deserialize(reader);
          return objs.MESDK.RootURL;
        }
        catch (Exception)
        {
        }
        // Reached when the file is missing or unreadable, or lacks an MESDK section.
        return "";
      }
    }

    public string EndPointDesc
    {
      get { return string.Empty; }
    }

    public string SiteLinkEndPointDesc
    {
      get { return string.Empty; }
    }

    public string SSOCode
    {
      get { return CodeString; }
    }

    /// <summary>
    /// ApplicationId is the all-zero Guid.
    /// </summary>
    private static readonly System.Guid AppId = System.Guid.Empty;
  }
}
