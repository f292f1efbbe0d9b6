/*
 * Declares the calls of a fiscal API: issuing cheques, full refunds and invoice copies, cash
 * deposits and withdrawals, searching, creating and updating articles, listing operators or
 * resolving one for a cashier, reading status, setting the printer and starting the VG app with a
 * command string.
 */
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.MivoFen.Attributes;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Deposit;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System.Settings;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System.Settings.Printer;
using Resto.Front.Api.MivoFen.Services.VGEfiscalArticles;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi
{
    internal interface IVGEfiscalApi
    {
        ChequeResponse Cheque(ChequeRequest request);
        ArticleInfo CreateArticle(CreateArticleRequest request);
        /// <summary>
        /// Deposit and Withdraw share the same request and result types.
        /// </summary>
        PayInOutResult Deposit(PayInOutRequest request);
        /// <summary>
        /// Full refunds and invoice copies take the invoice id as a separate argument from the
        /// request body.
        /// </summary>
        ChequeResponse FullRefund(int invoiceId, FullRefundRequest request);
        /// <summary>
        /// Resolves the operator for a front-end cashier, while Operators returns the whole list.
        /// </summary>
        Operator GetOperator(IUser cashier);
        Status GetStatus();
        ChequeResponse InvoiceCopy(int invoiceId, InvoiceCopyRequest request);
        IEnumerable<Operator> Operators();
        IEnumerable<ArticleInfo> SearchArticle(SearchArticleRequest request);
        void SetPrinter(PrinterSettings settings);
        void StartVgApp(string command);
        /// <summary>
        /// Takes the target article id and a list of property names along with the request.
        /// </summary>
        ArticleInfo UpdateArticle(Guid articleId, CreateArticleRequest request, IEnumerable<string> properties);
        PayInOutResult Withdraw(PayInOutRequest request);
    }
}
