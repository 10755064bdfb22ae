/*
 * Turns an exception thrown by a decorated Web API action into an HTTP 500 response. The response
 * body is a compressed error collection, and the reason phrase is a one-line summary.
 * OnExceptionAsync picks a branch by exception type. Connection-related types get a fixed
 * connection area, errors-container exceptions reuse their own collection, and ProPricerException
 * and everything else get an area label. Every branch ends in CreatePP9WebApiResponseMessageAsync,
 * which compresses the collection with CompressionService and hands it with the summary to
 * CreateHttpResponse, where line breaks are stripped.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.Contract.Errors;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.PP9Services.Exceptions;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using VALNOTEC.ProPricer.Client;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Registration;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers
{
  /// <summary>
  /// Attribute for handling web API exceptions gracefully.
  /// </summary>
  /// <seealso cref="System.Web.Http.Filters.ExceptionFilterAttribute" />
  public class PP9ExceptionFilter : ExceptionFilterAttribute
  {
    #region Public Methods
    /// <summary>
    /// Raises the exception event.
    /// </summary>
    /// <param name="context">The context for the action.</param>
    /// <param name="cancellationToken">The cancellation token assigned for the task.</param>
    /// <returns>A Task returning void.</returns>
    public override async Task OnExceptionAsync(HttpActionExecutedContext context, CancellationToken cancellationToken)
    {
      // The connection test runs first, so a type in that list takes the connection area even if
      // it would also match a later branch.
      if (IsConnectingException(context.Exception))
      {
        context.Response = await CreateConnectingPP9ServerExceptionHttpResponseAsync(context.Exception);
      }
      else if (context.Exception is PP9ErrorsContainerException)
      {
        context.Response = await CreatePP9WebApiExceptionContainerHttpResponseAsync(context.Exception as PP9ErrorsContainerException);
      }
      else if (context.Exception is ProPricerException)
      {
        // This branch and the fallback differ only in the area label; GetErrorMessage still
        // chooses the text by the exception's type.
        context.Response = await CreatePP9WebApiExceptionHttpResponseAsync("BELROTIX 9", context.Exception);
      }
      else
      {
        context.Response = await CreatePP9WebApiExceptionHttpResponseAsync("General", context.Exception);
      }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Exception types that select the fixed connection area label in OnExceptionAsync.
    /// </summary>
    private static bool IsConnectingException(Exception exception)
    {
      return exception is DataCenterInaccessibleException
          || exception is DataServerInaccessibleException
          || exception is DataCenterCompatibilityException
          || exception is DataServerSessionClosedException
          || exception is ServerApplicationException
          || exception is LogonException
          || exception is RegistrationException
          || exception is InvalidLoginException
          || exception is PasswordExpiredException
          || exception is ProPricerActivationException;
    }

    private async Task<HttpResponseMessage> CreatePP9WebApiExceptionContainerHttpResponseAsync(PP9ErrorsContainerException exception)
    {
      // The container's own collection becomes the body, and only its first message becomes the
      // reason phrase.
      return await CreatePP9WebApiResponseMessageAsync(GetFirstError(exception.Errors), exception.Errors);
    }

    private static string GetFirstError(PP9WebApiErrorCollection errors)
    {
      // Key Proposal with first message Name required gives "Proposal error: Name required". An
      // empty collection, or a first entry with no messages, makes First throw.
      var firstError = errors.First();
      var firstMessage = firstError.Value.First();

      return string.Format("{0} error: {1}", firstError.Key, firstMessage);
    }

    private static async Task<HttpResponseMessage> CreateConnectingPP9ServerExceptionHttpResponseAsync(Exception exception)
    {
      return await CreatePP9WebApiExceptionHttpResponseAsync("Unable to connect to the BELROTIX 9 server", exception);
    }

    private static async Task<HttpResponseMessage> CreatePP9WebApiExceptionHttpResponseAsync(string area, Exception exception)
    {
      var exceptionMessage = GetErrorMessage(exception);
      return await CreatePP9WebApiExceptionHttpResponseAsync(area, exceptionMessage);
    }

    private static string GetErrorMessage(Exception error)
    {
      StringBuilder errorMessage = new StringBuilder("");

      // Branches are tested in order and the first matching type wins; unlisted types fall through
      // to the raw exception message.
      if (error is DatabaseInaccessibleException)
      {
        errorMessage.Append("Unable to connect to database.").AppendCallAdministrator();
      }
      else if (error is DataServerNotFoundException)
      {
        errorMessage.Append("Contact your system administrator to locate a connection on the server.");
      }
      else if (error is RegistrationException || error is ProPricerActivationException)
      {
        errorMessage.Append(error.Message).AppendCallSupport();
      }
      else if (error is DatabaseCompatibilityException)
      {
        // IsDatabaseOlder true names the database as the part to upgrade, false names the client.
        // The leading space keeps the two sentences apart once line breaks are stripped.
        bool databaseOlder = ((DatabaseCompatibilityException)error).IsDatabaseOlder;
        errorMessage.AppendLine("The client and the database are incompatible.");
        errorMessage.Append(string.Format(" Contact your system administrator to upgrade the {0}.", databaseOlder ? "database" : "client"));
      }
      else if (error is DataModelCompatibilityException)
      {
        errorMessage.Append("The database is incompatible with the client's data model.");
      }
      else if (error is DataCenterCompatibilityException)
      {
        // A client version lower than the server's names the client for upgrade; equal or higher
        // names the server.
        Version clientVersion = ((DataCenterCompatibilityException)error).ClientVersion;
        Version serverVersion = ((DataCenterCompatibilityException)error).ServerVersion;
        errorMessage.AppendLine("The client and the server are not compatible.");
        errorMessage.Append(string.Format("Upgrade your {0} or contact your system administrator.", clientVersion < serverVersion ? "client" : "server"));
      }
      else if (error is ConcurrentUsersExceededException)
      {
        errorMessage.Append("Max number of concurrent users exceeded.");
      }
      else if (error is ConcurrentSessionTypeException)
      {
        errorMessage.Append("The concurrent license was not found on the server.").AppendCallAdministrator();
      }
      else
      {
        errorMessage.Append(error.Message);
      }

      return errorMessage.ToString();
    }

    private static async Task<HttpResponseMessage> CreatePP9WebApiExceptionHttpResponseAsync(string area, string exceptionMessage)
    {
      var errors = new PP9WebApiErrorCollectionManager(area, exceptionMessage);

      // Area General with message Timeout gives the reason phrase "General. Timeout", while the
      // body carries the collection built from the same pair.
      var text = string.Format("{0}. {1}", area, exceptionMessage);

      return await CreatePP9WebApiResponseMessageAsync(text, errors.Errors);
    }

    private static async Task<HttpResponseMessage> CreatePP9WebApiResponseMessageAsync(string reasonPhrase, PP9WebApiErrorCollection errors)
    {
      // The body holds the compressed collection, so a client must decompress it to read all the
      // errors.
      byte[] compressedData = await CompressionService.CompressAsync(errors);

      ByteArrayContent content = new ByteArrayContent(compressedData);

      return CreateHttpResponse(reasonPhrase, content);
    }

    private static HttpResponseMessage CreateHttpResponse(string reasonPhrase, ByteArrayContent content)
    {
      // An HTTP reason phrase sits in the status line, and HttpResponseMessage rejects one
      // containing CR or LF; every path here answers with status 500.
      reasonPhrase = SanitizeText(reasonPhrase);

      return new HttpResponseMessage(HttpStatusCode.InternalServerError)
      {
        ReasonPhrase = reasonPhrase,
        Content = content
      };
    }

    private static string SanitizeText(string text)
    {
      // Both characters are dropped with nothing in their place, so a CRLF from AppendLine joins
      // the two sentences directly.
      return text.Replace("\n", string.Empty)
                 .Replace("\r", string.Empty);
    }
    #endregion
  }
}
