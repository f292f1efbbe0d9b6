/*
 * Turns a completed sale or refund cheque into signed cash and total deltas, then writes them to
 * the session record through the delta-based UpdateDBRegisterData overload.
 */
using System;
using System.Linq;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.MivoFen.DAL.Models;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;
using Resto.Front.Api.MivoFen.Services.CashRegisterData;

namespace Resto.Front.Api.MivoFen.VGFiscalRegister
{
    internal partial class VGEfiscalRegister
    {
        private CacheRegisterState UpdateDBRegisterData(ChequeTask chequeTask)
        {
            PluginLog.StartMethod(PluginContext.Log);    

            //  Multiplier: 1 - increase, -1 - decrease
            int orderMultiplier = chequeTask.IsRefund ? -1 : 1; 
            
            string tipsInfo = string.Empty;
            // The tips text is built only for sales, and it is used only in the debug log below.
            if (!chequeTask.IsRefund)
            {
                var order = PluginContext.Operations.GetOrderById(chequeTask.OrderId);
                decimal donationsSum = order.Donations.Sum(d => d.Sum);
                decimal noTipsSum = order.Donations
                    .Where(d => d.Type.Kind == Data.Payments.PaymentTypeKind.Cash)
                    .Sum(d => d.Sum);
                decimal tips = donationsSum - noTipsSum;
                tipsInfo = $"Tips: {donationsSum} ({tips}, {tips}";
            }
            
            decimal sumInCashWithoutChange = chequeTask.CashPayment;
            
            decimal sumCard = chequeTask.CardPayments.Sum(p => p.Sum);
            // diffCash is the change handed back. With ResultSum 100, card 30 and CashPayment 80,
            // it is 80 - (100 - 30) = 10.
            decimal diffCash = sumInCashWithoutChange - (chequeTask.ResultSum - sumCard);
            // CashPayment - diffCash reduces to ResultSum - sumCard, so in the example deltaCash =
            // max(0, 80 - 10) = 70. That is the cash the register keeps, floored at zero.
            decimal deltaCash = Math.Max(0, chequeTask.CashPayment - diffCash); // для правильной записи в БД VG
            PluginLog.DebugInfo(PluginContext.Log, $"DB update:\n" +
                        $"Result sum : {chequeTask.ResultSum}\nCash: {sumInCashWithoutChange}\nCard: {sumCard}\nDiff: {diffCash}\n{tipsInfo})");
            PluginLog.FinishMethod(PluginContext.Log);
            
            // A refund negates both deltas, so refunding that cheque subtracts 70 from cash and
            // 100 from the total.
            return UpdateDBRegisterData(orderMultiplier * deltaCash, orderMultiplier * chequeTask.ResultSum);
        }
    }
}
