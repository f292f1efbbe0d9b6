/*
 * Drives the plug-in through a front host shared by the whole "front" collection. Each test sells,
 * refunds or presses buttons through the fixture, then checks three things: the invoice request
 * and response the fiscal side kept for the order (via Kept), the register's running totals read
 * before and after, and the printed text drained with TakePrinted. Dialog answers are queued on
 * the fixture's Input before a button is pressed. Settings changed inside a test are put back in a
 * finally block, so later tests in the collection see the default.
 */
using System;
using System.Linq;
using FrontHost;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services;
using Resto.Front.Api.MivoFen.Services.GuestInfo;
using Resto.Front.Api.MivoFen.UI.GuestInfoWindow;
using Xunit;

namespace Resto.Front.Api.MivoFen.Tests
{
    /// <summary>Cheques, refunds, the cheque task processor and the front buttons.</summary>
    [Collection("front")]
    public class ChequeJobsTests
    {
        private readonly FrontFixture _f;
        private FrontHost.Front Front => _f.Front;

        /// <summary>
        /// The host is shared between tests, so the constructor resets the orders and drains both
        /// the printed text and the console output first. Without this, prints left over from an
        /// earlier test could satisfy or break the Contains and Equal checks that follow.
        /// </summary>
        public ChequeJobsTests(FrontFixture fixture)
        {
            _f = fixture;
            _f.ResetOrders();
            _f.TakePrinted();
            _f.TakeOutput();
        }

        private Order Order(int number) => Front.OrderByNumber(number);

        [Fact]
        public void ASaleSendsOneInvoiceBuiltFromTheOrderAndUpdatesTheCash()
        {
            var before = _f.Register.GetCashRegisterData();
            var result = _f.Sale(1, ("Cash", 30m), ("Card", 2.45m));

            var kept = _f.Kept(Order(1));
            var invoice = kept.Request.invoiceRequest;
            Assert.Equal(kept.Response.invoiceOrdNumber, result.DocumentNumber);
            Assert.Equal(new[] { "Burger", "Extra cheese", "Espresso", "Pizza half Margherita", "Pizza half Salami", "Delivery" },
                invoice.items.Select(i => i.Name));
            Assert.Equal(new[] { "VAT_21", "VAT_21", "VAT_7", "VAT_21", "VAT_21", "VAT_21" }, invoice.items.Select(i => i.Label));
            var burger = invoice.items[0];
            // 14.4 is 2 × 7.2, and 1.6 is 10% of 16 (that is, 14.4 + 1.6). So the unit price sent
            // is already net of the discount, and the discount amount is the sum taken off the
            // whole line.
            Assert.Equal((2m, 7.2m, 10m, 1.6m, 14.4m), (burger.Quantity, burger.UnitPrice, burger.Discount, burger.DiscountAmount, burger.TotalAmount));
            Assert.Equal(26.10m, kept.Response.totalAmount);
            // Cash payments reach the request with the type "BankNote", and card payments with
            // "Card".
            Assert.Equal(new[] { ("BankNote", 30m), ("Card", 2.45m) }, invoice.payment.Select(p => (p.paymentType, p.amount)));
            Assert.Equal("Cash", invoice.invoiceKind);
            Assert.Null(invoice.buyer);
            Assert.Contains("Invoice Cash", _f.TakePrinted());

            var after = _f.Register.GetCashRegisterData();
            // 30 + 2.45 overpays the 26.10 total by 6.35, which is given back from cash. So the
            // cash sum grows by 30 − 6.35 = 23.65, while income grows by the full 26.10.
            Assert.Equal(23.65m, after.CashSum - before.CashSum);
            Assert.Equal(26.10m, after.TotalIncomeSum - before.TotalIncomeSum);

            // The next sale finds the articles made by the first one.
            _f.Sale(2, ("Cash", 5m));
            // Index 2 is the third name in the list asserted above. The check therefore expects
            // order 2's first item to be that same product, sent with the article id the first
            // sale already obtained.
            Assert.Equal(invoice.items[2].ArticleUuid, _f.Kept(Order(2)).Request.invoiceRequest.items[0].ArticleUuid);
        }

        [Fact]
        public void PaymentsOfCashAndNonCashKindsAreRefused()
        {
            // Mixing a cash payment with a credit payment is refused with an ArgumentException.
            // Nothing is printed, so the refusal comes before any printing.
            var error = Assert.Throws<ArgumentException>(() => _f.Sale(2, ("Cash", 2m), ("Credit", 3m)));
            Assert.Equal(Errors.CombinedPaymentsNotAllowed, error.Message);
            Assert.Equal("", _f.TakePrinted());
        }

        [Fact]
        public void AWholeRefundCancelsTheInvoiceAndAPartialOneSendsACorrectiveInvoice()
        {
            var order = Order(1);
            _f.Sale(1, ("Cash", 26.10m));
            var before = _f.Register.GetCashRegisterData();

            // Root item 2 (the espresso), with the order only found through the past-order id.
            Front.DoCheque(order, true, new[] { ("Cash", 2.25m) }, new[] { 2 }, pastOrder: true);
            var printed = _f.TakePrinted();
            Assert.Contains("Corrective Cash", printed);
            Assert.Contains("total -2.25", printed);

            // Refunding the whole order afterwards prints a negative total for the full sum. Both
            // refunds are paid in cash, so 2.25 + 26.10 gives the −28.35 seen in income and in
            // cash alike.
            Front.DoCheque(order, true, new[] { ("Cash", 26.10m) });
            Assert.Contains("total -26.10", _f.TakePrinted());

            var after = _f.Register.GetCashRegisterData();
            Assert.Equal(-28.35m, after.TotalIncomeSum - before.TotalIncomeSum);
            Assert.Equal(-28.35m, after.CashSum - before.CashSum);
        }

        [Fact]
        public void TheChequeTaskProcessorRecordsThePastOrderUnderTheTask()
        {
            var task = new ChequeTask { Id = Guid.NewGuid() };
            var pastOrderId = Guid.NewGuid();
            // The device argument is null here, so recording the past order works without any cash
            // register info. The value is stored as custom data under a key built from the task
            // id.
            Front.Operations.ChequeTaskProcessors.Single().BeforeDoChequeAction(task, null,
                new CashRegisterChequeExtensions { PastOrderId = pastOrderId }, Front.ViewManager);
            Assert.Equal(pastOrderId.ToString(), Front.Operations.TryGetCustomData(GARSADEXChequeTaskProcessor.GetPastOrderIdKey(task.Id.Value)));
        }

        [Fact]
        public void InvoiceCopiesComeFromTheMenuNumberOrTheClosedOrdersFirstCheque()
        {
            var number = _f.Sale(2, ("Cash", 5m)).DocumentNumber;
            _f.TakePrinted();
            // The plug-ins menu button reads the document number from the queued input. The
            // closed-order button takes it from order 2's own fiscal cheque, and both print the
            // same copy.
            _f.Input.Enqueue(number.ToString());
            Front.Press("Copy", null, Screen.PluginsMenu);
            Assert.Contains($"COPY bu001/{number}/", _f.TakePrinted());
            Front.Press("Copy", Order(2), Screen.ClosedOrderScreen);
            Assert.Contains($"COPY bu001/{number}/", _f.TakePrinted());

            // An empty answer on the menu gives no number. Order 1 was not sold after the reset in
            // the constructor, so it has no cheque. Each case logs one warning and prints nothing.
            _f.Input.Enqueue("");
            Front.Press("Copy", null, Screen.PluginsMenu);
            Front.Press("Copy", Order(1), Screen.ClosedOrderScreen);
            Assert.Equal(2, Front.Log.Warnings.Count(w => w.Contains("Cheque number not defined")));
            Assert.Equal("", _f.TakePrinted());
        }

        [Fact]
        public void ThePrintLayoutToggleIsPushedWithEachChequeAndResetOnThePaymentScreen()
        {
            var toggle = Front.Operations.Buttons.Single(b => b.Caption == Language.BtnPrintInvoice);
            // Pressing the toggle on the payment screen checks it. The cheque that follows goes
            // out through the System/Invoice layout instead of the EscPos/Slip layout.
            Front.Press(Language.BtnPrintInvoice, Order(2), Screen.PaymentScreen);
            Assert.True(toggle.IsChecked);
            _f.Sale(2, ("Cash", 5m));
            Assert.Contains("[printed System/Invoice] Invoice", _f.TakePrinted());

            // Showing the payment screen for an order unchecks the toggle again, so the next sale
            // falls back to the slip layout.
            Front.ShowPaymentScreen(Order(1));
            Assert.False(toggle.IsChecked);
            _f.Sale(1, ("Cash", 26.10m));
            Assert.Contains("[printed EscPos/Slip] Invoice", _f.TakePrinted());
        }

        [Fact]
        public void WithTheBuyerWindowSettingTheStoredBuyerIsSentAndItsButtonsFollow()
        {
            var manager = DIContainer.Instance.GetService<IGuestInfoManager>();
            Button Buyer(Screen screen) => Front.Operations.Buttons.SingleOrDefault(b => b.Caption == Language.BuyerInfoButtonCaption && b.Screen == screen);
            try
            {
                // With this setting on, the buyer buttons are registered. Turning it off in the
                // finally block removes them, which the two checks after the try block confirm.
                Front.ChangeSetting("UseCustomGuestInfoWindow", "true");
                Assert.NotNull(Buyer(Screen.DeliveryOrderEditScreen));

                // What the window's Save hands back, stored as its manager stores it.
                var window = new GuestInfoViewModel
                {
                    SelectedIdType = "VAT", ClientNumber = "0203 ", Name = "Buyer Ltd", Address = "Main 1", City = "Bar", Note = "table 4"
                };
                window.OkCommand.Execute(null);
                Assert.Equal(DialogAction.Save, window.AcceptResult);
                // The view model's Save result is stored for order 2 exactly as the guest-info
                // manager stores it. Whether a buyer button is checked follows from whether such a
                // record exists for the screen's order.
                manager.AddOrUpdateGuestInfo(Order(2).Id, window.ToGuestData());

                Front.ShowPaymentScreen(Order(2));
                Assert.True(Buyer(Screen.PaymentScreen).IsChecked);
                Front.ShowDeliveryOrderEditScreen((DeliveryOrder)Order(3));
                Assert.False(Buyer(Screen.DeliveryOrderEditScreen).IsChecked);

                _f.Sale(2, ("Cash", 5m));
                var invoice = _f.Kept(Order(2)).Request.invoiceRequest;
                // "0203 " arrives trimmed to "0203". The country is never set on the window, yet
                // the request carries it, so it is filled in on the way. The window's note becomes
                // the invoice note.
                Assert.Equal(("VAT", "0203", "Buyer Ltd", "MNE", "table 4"),
                    (invoice.buyer.IdType, invoice.buyer.IdNumber, invoice.buyer.Name, invoice.buyer.Country, invoice.note));

                // Once the stored record is removed, reopening the payment screen shows the buyer
                // button unchecked again.
                manager.RemoveGuestInfo(Order(2).Id);
                Front.ShowPaymentScreen(Order(2));
                Assert.False(Buyer(Screen.PaymentScreen).IsChecked);
            }
            finally
            {
                Front.ChangeSetting("UseCustomGuestInfoWindow", "false");
            }
            Assert.Null(Buyer(Screen.PaymentScreen));
            Assert.Null(Buyer(Screen.DeliveryOrderEditScreen));
        }

        [Fact]
        public void WithoutTheBuyerWindowTheBuyerIsTheCreditCounteragentElseTheCustomer()
        {
            // With the buyer window off and a credit payment, the buyer is built from the
            // payment's counteragent user with the id type "Tin", and the invoice kind becomes
            // "NonCash".
            _f.Sale(2, ("Credit", 5m));
            var onCredit = _f.Kept(Order(2)).Request.invoiceRequest;
            Assert.Equal(("Tin", "02123456", "Hotel Adria d.o.o.", "NonCash"),
                (onCredit.buyer.IdType, onCredit.buyer.IdNumber, onCredit.buyer.Name, onCredit.invoiceKind));

            // A cash sale of the same order takes the buyer from the order's customer instead.
            _f.Sale(2, ("Cash", 5m));
            var buyer = _f.Kept(Order(2)).Request.invoiceRequest.buyer;
            Assert.Equal(("03456789", "Marko Petrovic", "Njegoseva 1, Podgorica"), (buyer.IdNumber, buyer.Name, buyer.Address));
            // The buyer window asks with only the order id: no buyer, no exception.
            Assert.Null(DIContainer.Instance.GetService<IGuestInfoManager>().GetGuestInfo(Order(2).Id));
        }
    }
}
