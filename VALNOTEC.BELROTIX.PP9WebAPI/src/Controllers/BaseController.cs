using VALNOTEC.ProPricer.Model;
using VALNOTEC.BELROTIX.PP9WebAPI.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using System;
using System.Threading.Tasks;
using System.Web.Http;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers
{
  /// <summary>
  /// Base API controller.
  /// </summary>
  public class BaseController : ApiController
  {
    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="BaseController"/> class.
    /// </summary>
    public BaseController() : base()
    {
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Creates the data server service.
    /// </summary>
    /// <returns>The data server service.</returns>
    protected DataServerService CreateDataServerService()
    {
      // Each call builds a new service over the one shared static configuration, so settings are
      // read from application settings at the moment they are used.
      return new DataServerService(Config);
    }

    /// <summary>
    /// Gets the connection information asynchronous.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <returns>A task returning the connection information.</returns>
    /// <exception cref="ArgumentNullException">ConnectionInfo - ConnectionInfo cannot be null</exception>
    protected static async Task<ConnectionInfoDTO> GetConnectionInfoAsync(string data)
    {
      // Only null is rejected here; an empty or malformed string fails later inside
      // deserialization or decompression.
      if (data == null)
      {
        throw new ArgumentNullException("ConnectionInfo", "ConnectionInfo cannot be null");
      }

      // The string carries a serialized request whose ConnectionInfo member is itself compressed,
      // so it is unwrapped in two stages: deserialize, then decompress.
      ConnectionInfoRequest request = CompressionService.Deserialize<ConnectionInfoRequest>(data);

      // Decompress the contents of the ConnectionInfo.
      return await CompressionService.DecompressAsync<ConnectionInfoDTO>(request.ConnectionInfo);
    }

    /// <summary>
    /// Gets the connection information asynchronous.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <returns>A task returning the connection information.</returns>
    /// <exception cref="ArgumentNullException">ConnectionInfo - ConnectionInfo cannot be null</exception>
    protected static async Task<ConnectionInfoDTO> GetConnectionInfoAsync(byte[] data)
    {
      // This overload takes the already extracted compressed bytes, as found on request objects,
      // and skips the deserialize stage.
      if (data == null)
      {
        throw new ArgumentNullException("ConnectionInfo", "ConnectionInfo cannot be null");
      }

      // Decompress the contents of the ConnectionInfo.
      return await CompressionService.DecompressAsync<ConnectionInfoDTO>(data);
    }

    /// <summary>
    /// Opens the workspace.
    /// </summary>
    /// <param name="connInfo">The connection information.</param>
    /// <returns>The opened workspace.</returns>
    protected Workspace OpenWorkspace(ConnectionInfoDTO connInfo)
    {
      // The caller owns the returned workspace and must dispose it; every caller in these
      // controllers wraps it in a using block.
      return CreateDataServerService().OpenWorkspace(connInfo.ConnectionName, connInfo.Username, connInfo.Password);
    }
    #endregion

    #region Private Members
    /// <summary>
    /// One instance is shared by all controllers; its properties read the settings on every access
    /// rather than caching them.
    /// </summary>
    private static readonly PP9Configuration Config = new PP9Configuration();

    private class PP9Configuration : IConfiguration
    {
      public string ServerName => Properties.Settings.Default.ServerName;

      public int ServerPort => Properties.Settings.Default.ServerPort;

      public string Key => Properties.Settings.Default.Key;
    }
    #endregion
  }
}
