// Stand-in for the terminal's SDK (see PaymentSdk.cs): the terminal's side of login, sessions,
// payments, refunds, voids and the last-transaction query.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VerifoneSdk
{
    public enum TransactionManagerState
    {
        NOT_LOGGED_IN,
        FAILED_LOGIN,
        IDLE
    }

    public class LoginCredentials
    {
        public string UserId { get; set; }
        public string Password { get; set; }
        public string ShiftNumber { get; set; }

        public static LoginCredentials Create() => new LoginCredentials();
    }

    public class Transaction
    {
        public static Transaction Create() => new Transaction();
    }

    public class TransactionQuery
    {
        public bool IsQueryingLastTransaction { get; set; }
        public string ShiftId { get; set; }

        public static TransactionQuery Create() => new TransactionQuery();
    }

    public class ReportManager
    {
        private readonly TransactionManager manager;

        internal ReportManager(TransactionManager manager)
        {
            this.manager = manager;
        }

        /// <summary> Answers with the last completed payment, or not OK and no payments. </summary>
        public void QueryTransactions(TransactionQuery query)
        {
            Payment last = query.IsQueryingLastTransaction ? manager.LastCompleted() : null;
            var found = new TransactionQueryEvent
            {
                Status = last != null ? StatusCode.STATUS_OK : StatusCode.STATUS_FAILURE,
                Type = "TRANSACTION_QUERY",
                Message = last != null ? "Last transaction" : "No transaction found",
                Payments = last != null ? new List<Payment> { last } : new List<Payment>()
            };
            manager.Sdk.Post(found.Type, l => l.HandleTransactionQueryEvent(found));
        }
    }

    public class TransactionManager
    {
        private static readonly Random random = new Random();
        private readonly object gate = new object();
        private readonly List<Payment> completed = new List<Payment>();
        private Payment waitingForCard;
        private Payment waitingForPassword;

        internal PaymentSdk Sdk { get; }
        public ReportManager ReportManager { get; }
        public TransactionManagerState State { get; private set; } = TransactionManagerState.NOT_LOGGED_IN;
        /// <summary> The open session's transaction, or null. </summary>
        public Transaction Transaction { get; private set; }

        internal TransactionManager(PaymentSdk sdk)
        {
            Sdk = sdk;
            ReportManager = new ReportManager(this);
        }

        public void LoginWithCredentials(LoginCredentials credentials)
        {
            PaymentSdk.Log("LoginWithCredentials " + credentials.UserId);
            // The stub accepts any non-empty user id and password, whereas a real terminal checks
            // the credentials themselves.
            bool ok = !string.IsNullOrEmpty(credentials.UserId) && !string.IsNullOrEmpty(credentials.Password);
            State = ok ? TransactionManagerState.IDLE : TransactionManagerState.FAILED_LOGIN;
            Notify("LOGIN_COMPLETED", ok ? StatusCode.STATUS_OK : StatusCode.STATUS_FAILURE,
                ok ? "Logged in" : "Login refused");
        }

        public void StartSession(Transaction transaction)
        {
            PaymentSdk.Log("StartSession");
            if (State != TransactionManagerState.IDLE || Transaction != null)
            {
                return;
            }
            Transaction = transaction;
            Notify("SESSION_STARTED", StatusCode.STATUS_OK, "Session started");
        }

        public void EndSession()
        {
            PaymentSdk.Log("EndSession");
            Transaction = null;
        }

        public void StartPayment(Payment payment)
        {
            PaymentSdk.Log("StartPayment");
            payment.TransactionType = TransactionType.Payment;
            WaitForCard(payment);
        }

        /// <summary> Waits about a second for the card, then authorizes; Abort cancels the wait. </summary>
        private void WaitForCard(Payment payment)
        {
            if (payment.RequestedAmounts?.Subtotal == null || payment.RequestedAmounts.Subtotal.Value <= 0)
            {
                Refuse(payment, StatusCode.STATUS_FAILURE, "Amount refused");
                return;
            }
            lock (gate)
            {
                waitingForCard = payment;
            }
            // The stub approves after a fixed one-second delay without any card or host, whereas
            // with the real SDK the card holder and the host decide the outcome.
            Task.Delay(1000).ContinueWith(_ =>
            {
                lock (gate)
                {
                    if (waitingForCard != payment)
                    {
                        return;
                    }
                    waitingForCard = null;
                }
                Complete(payment);
            });
        }

        public void ProcessRefund(Payment payment)
        {
            PaymentSdk.Log("ProcessRefund");
            payment.TransactionType = TransactionType.Refund;
            AskForPassword(payment);
        }

        public void ProcessVoid(Payment payment)
        {
            PaymentSdk.Log("ProcessVoid " + payment.AppSpecificData);
            payment.TransactionType = TransactionType.Void;
            AskForPassword(payment);
        }

        private void AskForPassword(Payment payment)
        {
            waitingForPassword = payment;
            var ask = new UserInputEvent { Status = StatusCode.STATUS_OK, Type = "USER_INPUT", Message = "Enter the terminal password" };
            Sdk.Post(ask.Type, l => l.HandleUserInputEvent(ask));
        }

        /// <summary> A non-empty password lets the waiting refund or void go on; an empty one refuses it. </summary>
        public void SendInputResponse(UserInputEventResponse response)
        {
            PaymentSdk.Log("SendInputResponse");
            Payment payment = waitingForPassword;
            waitingForPassword = null;
            if (payment == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(response.Given?.Value))
            {
                Refuse(payment, StatusCode.STATUS_FAILURE, "Wrong terminal password");
            }
            else if (payment.TransactionType == TransactionType.Refund)
            {
                WaitForCard(payment);
            }
            else
            {
                Payment sale = completed.FindLast(p => p.PaymentId == payment.AppSpecificData);
                if (sale == null)
                {
                    Refuse(payment, StatusCode.STATUS_FAILURE, "No payment to void");
                }
                else
                {
                    payment.RequestedAmounts = sale.RequestedAmounts;
                    payment.Currency = sale.Currency;
                    payment.CardInformation = sale.CardInformation;
                    Complete(payment);
                }
            }
        }

        /// <summary> Cancels a payment still waiting for its card. </summary>
        public void Abort()
        {
            PaymentSdk.Log("Abort");
            Payment payment;
            lock (gate)
            {
                payment = waitingForCard;
                waitingForCard = null;
            }
            if (payment != null)
            {
                Refuse(payment, StatusCode.STATUS_CANCELLED, "Cancelled");
            }
        }

        public void SendEventResponse(CommerceResponse response)
        {
            // The stub only logs the response and acts on none of it, whereas the SDK passes event
            // responses on to the terminal.
            PaymentSdk.Log("SendEventResponse " + response.GetType().Name);
        }

        internal Payment LastCompleted()
        {
            lock (gate)
            {
                return completed.Count > 0 ? completed[completed.Count - 1] : null;
            }
        }

        internal void Disconnect()
        {
            lock (gate)
            {
                waitingForCard = null;
            }
            waitingForPassword = null;
            Transaction = null;
            State = TransactionManagerState.NOT_LOGGED_IN;
        }

        private void Notify(string type, StatusCode status, string message)
        {
            var notice = new TransactionEvent { Status = status, Type = type, Message = message };
            Sdk.Post(type, l => l.HandleTransactionEvent(notice));
        }

        private void Refuse(Payment payment, StatusCode status, string message)
        {
            var refused = new PaymentCompletedEvent { Status = status, Type = "PAYMENT_COMPLETED", Message = message, Payment = payment };
            Sdk.Post(refused.Type, l => l.HandlePaymentCompletedEvent(refused));
        }

        /// <summary> Authorizes with the stand-in's test card and sends notice, receipts and result. </summary>
        private void Complete(Payment payment)
        {
            payment.Amounts = payment.RequestedAmounts;
            payment.PaymentAmount = payment.RequestedAmounts.Subtotal.AsDecimal();
            payment.CardInformation ??= new CardInformation { CardPan = "400000******0002", PanFirst2 = "40", PaymentBrand = "STAND-IN CARD" };
            payment.AuthResult = AuthorizationResult.Authorized;
            payment.PaymentId = Guid.NewGuid().ToString("N");
            payment.AuthCode = random.Next(100000, 1000000).ToString();
            payment.TerminalId = "SI000001";
            payment.MerchantId = "SIMERCHANT01";
            payment.ReferenceLocalPaymentId = random.Next(1, 1000000).ToString("D6");
            payment.RetrievalReferenceNumber = random.Next(1, 1000000).ToString("D12");
            payment.ExpiryDate = "1229";
            payment.Receipts = new Dictionary<ReceiptType, Receipt>
            {
                { ReceiptType.Merchant, new Receipt(ReceiptText("MERCHANT COPY", payment)) },
                { ReceiptType.Customer, new Receipt(ReceiptText("CUSTOMER COPY", payment)) }
            };
            lock (gate)
            {
                completed.Add(payment);
            }
            Notify("TRANSACTION_NOTIFICATION", StatusCode.STATUS_OK, payment.TransactionType + " approved");
            var print = new PrintEvent { Status = StatusCode.STATUS_OK, Type = "PRINT", Message = "Receipts", Receipts = payment.Receipts };
            Sdk.Post(print.Type, l => l.HandlePrintEvent(print));
            var done = new PaymentCompletedEvent
            {
                Status = StatusCode.STATUS_OK, Type = "PAYMENT_COMPLETED", Message = "Approved",
                Payment = payment, Receipt = payment.Receipts[ReceiptType.Merchant]
            };
            Sdk.Post(done.Type, l => l.HandlePaymentCompletedEvent(done));
        }

        private static string ReceiptText(string copy, Payment payment)
        {
            return copy + "\n" + payment.TransactionType + "\n"
                + "AMOUNT " + payment.PaymentAmount.ToString("0.00") + " " + payment.Currency + "\n"
                + "CARD " + payment.CardInformation.CardPan + "\n"
                + "AUTH CODE " + payment.AuthCode + "\n";
        }
    }
}
