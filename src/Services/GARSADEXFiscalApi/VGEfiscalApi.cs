/*
 * Wraps the fiscal service's HTTP API in blocking methods, one per endpoint, which send requests
 * as JSON and deserialize the replies. The base address and the Bearer API key come from the
 * settings event raised by the register factory, so requests depend on that event having fired at
 * least once. Reads go through Get, while writes go through Post or Delete, which both funnel into
 * Send. A non-success reply becomes a DeviceException built from the service's error body. The
 * status manager classes rely on the exceptions these calls throw to tell whether the service is
 * running.
 */
using Newtonsoft.Json;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Deposit;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System.Settings.Printer;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi
{
    internal class VGEfiscalApi : IVGEfiscalApi
    {
        /// <summary>
        /// Shared client whose default Authorization header is replaced on each settings change, so
        /// every later request carries the current key.
        /// </summary>
        private HttpClient _httpClient; 
        private string _baseUrl;
 
        public VGEfiscalApi(HttpClient httpClient, IVGFRFactory frFactory)
        {
            _httpClient = httpClient;
            frFactory.OnSettingsChanged += UpdateSettings;
        }

        private void UpdateSettings(VGSettings newSettings)
        {
            _baseUrl = newSettings.BaseUrl.Value;
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", newSettings.APIKey.Value);
        }

        public Status GetStatus()
        {
            return Get<Status>("/api/status");
        }

        public IEnumerable<Operator> Operators()
        {
            return Get<IEnumerable<Operator>>("/api/users");
        }

        public Operator GetOperator(IUser cashier)
        {
            var cashierFullName = PluginContext.Operations.GetUserFullName(cashier);
            // Matches on first name only, returns null when no operator has that code, and fetches
            // the whole users list on every call.
            return Operators().FirstOrDefault(o => o.operatorCode == cashierFullName.FirstName);
        }
        
        /// <summary>
        /// Starts the command without waiting for it to exit, since it may be the long-running
        /// service app itself; the caller then polls status.
        /// </summary>
        public void StartVgApp(string command)
        {
            var process = Process.Start(command);
            // Close only releases this process handle; the started app keeps running.
            process.Close();
        }

        public void SetPrinter(PrinterSettings settings)
        {
            Post<PrinterSettings, object>("/api/settings", settings);
        }

        public ChequeResponse Cheque(ChequeRequest request)
        {
            return Post<ChequeRequest, ChequeResponse>("/api/invoices", request);
        }

        public ChequeResponse FullRefund(int invoiceId, FullRefundRequest request)
        {
            // A full refund is sent as an HTTP DELETE that carries a JSON body, not as a POST.
            return Delete<FullRefundRequest, ChequeResponse>($"/api/invoices/{invoiceId}", request);
        }

        public ChequeResponse InvoiceCopy(int invoiceId, InvoiceCopyRequest request)
        {
            return Post<InvoiceCopyRequest, ChequeResponse>($"/api/invoices/{invoiceId}/copy", request);
        }

        public PayInOutResult Deposit(PayInOutRequest request)
        {
            return Post<PayInOutRequest, PayInOutResult>("/api/deposits/initial", request);
        }

        public PayInOutResult Withdraw(PayInOutRequest request)
        {
            return Post<PayInOutRequest, PayInOutResult>("/api/deposits/withdraw", request);
        }

        public ArticleInfo CreateArticle(CreateArticleRequest request)
        {
            return Post<CreateArticleRequest, ArticleInfo>("/api/articles", request);
        }

        public ArticleInfo UpdateArticle(Guid articleId, CreateArticleRequest request, IEnumerable<string> properties)
        {
            // The names of the properties to change go into the query as a comma-separated list,
            // for example name and price give ?properties=name,price.
            return Post<CreateArticleRequest, ArticleInfo>($"/api/articles/{articleId}?properties={string.Join(",", properties)}", request);
        }

        public IEnumerable<ArticleInfo> SearchArticle(SearchArticleRequest request)
        {
            return Post<SearchArticleRequest, IEnumerable<ArticleInfo>>("/api/articles/search", request);
        }

        #region private methods
        private TResponse Get<TResponse>(string path) where TResponse : class
        {
            PluginContext.Log.StartMethod();
            TResponse result = null;

            // Blocking on .Result wraps transport failures in an AggregateException whose inner
            // exception is the HttpRequestException, which VGAppStarter tests for. Non-success
            // status codes also surface this way, because GetStringAsync checks the status.
            var resultStr = _httpClient.GetStringAsync(_baseUrl + path).Result;

            if (!string.IsNullOrEmpty(resultStr))
            {
                result = resultStr.TryDeserialize<TResponse>();
            }
            else
            {
                // An empty body is treated as an error here rather than returned as null, unlike
                // in Send.
                throw new ArgumentNullException(nameof(resultStr));
            }

            PluginContext.Log.FinishMethod();
            return result;
        }

        private TResponse Post<TRequest, TResponse>(string path, TRequest request) where TResponse : class
        {
            PluginContext.Log.StartMethod();
            var result = Send<TRequest, TResponse>(path, HttpMethod.Post, request);
            PluginContext.Log.FinishMethod();
            return result;
        }

        private TResponse Delete<TRequest, TResponse>(string path, TRequest request) where TResponse : class
        {
            PluginContext.Log.StartMethod();
            var result = Send<TRequest, TResponse>(path, HttpMethod.Delete, request);
            PluginContext.Log.FinishMethod();
            return result;
        }
        
        private TResponse Send<TRequest, TResponse>(string path, HttpMethod method, TRequest request) where TResponse : class
        {
            PluginContext.Log.StartMethod();
            using var httpRequestMessage = new HttpRequestMessage(method, _baseUrl + path);
            
            // A null request sends no content at all, so the service receives a request without a
            // body.
            if (request != null)
            {
                var httpContent = new StringContent(JsonConvert.SerializeObject(request));
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                httpRequestMessage.Content = httpContent;
                PluginContext.Log.DebugInfo("Request", request);
            }
            
            // The status code is checked only after the body has been read and logged, so the
            // error text is available for both the log and the exception.
            using var responseMessage = _httpClient.SendAsync(httpRequestMessage).Result;
            var response = responseMessage.Content.ReadAsStringAsync().Result; 
            PluginContext.Log.DebugInfo("Response", response);
            
            if (!responseMessage.IsSuccessStatusCode)
            {
                PluginContext.Log.DebugError(response);
                // The service's own statusCode and message go into the DeviceException, so callers
                // see the service's error rather than the HTTP status.
                var error = response.TryDeserialize<ErrorMessage>();
                throw new DeviceException(error.statusCode, error.message);
            }
            
            TResponse result = null; 
            // A successful reply with an empty body yields null instead of an exception.
            if (!string.IsNullOrEmpty(response))
            {
                result = response.TryDeserialize<TResponse>();
            }
            PluginContext.Log.FinishMethod();
            return result;
        }

        #endregion
    }
}
