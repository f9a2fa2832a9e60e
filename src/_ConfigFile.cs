using System;
using System.Xml.Serialization;

namespace BraveLix
{
  /// <summary>
  /// Contains MESDK configuration data.
  /// </summary>
  [Serializable]
  public class _MESDK
  {
    /// <summary>
    /// Gets or sets root URL.
    /// </summary>
    public string RootURL
    {
      // This URL is read as the enterprise endpoint by EnterpriseServiceOwner.
      get;
      set;
    }
  }

  /// <summary>
  /// Contains SiteLINK configuration data.
  /// </summary>
  [Serializable]
  public class _SiteLINK
  {
    /// <summary>
    /// Gets or sets root URL.
    /// </summary>
    public string RootURL
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Contains RPC configuration data.
  /// </summary>
  [Serializable]
  [XmlRoot("root")]
  public class _ConfigFile
  {
    /// <summary>
    /// Gets or sets MESDK section data.
    /// </summary>
    public _MESDK MESDK
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets SiteLINK section data.
    /// </summary>
    public _SiteLINK SiteLINK
    {
      get;
      set;
    }
  }
}
