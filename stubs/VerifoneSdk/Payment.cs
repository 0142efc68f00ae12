// Stand-in for the terminal's SDK (see PaymentSdk.cs): a payment and the values it carries.
using System;
using System.Collections.Generic;

namespace VerifoneSdk
{
    /// <summary> Numbered as the till's message types: payment 0, void 1, refund 20. </summary>
    public enum TransactionType
    {
        Payment = 0,
        Void = 1,
        Refund = 20
    }

    public enum AuthorizationResult
    {
        Authorized,
        Offline,
        Declined
    }

    public enum ReceiptType
    {
        Merchant,
        Customer
    }

    /// <summary> A fixed-point amount: Value is unscaled, so Decimal(2, 1250) is 12.50 with Value 1250. </summary>
    public class Decimal
    {
        public int Scale { get; }
        public long Value { get; }

        public Decimal(int scale, long value)
        {
            Scale = scale;
            Value = value;
        }

        public Decimal(long value) : this(0, value)
        {
        }

        internal decimal AsDecimal() => Value / (decimal)Math.Pow(10, Scale);
    }

    public class AmountTotals
    {
        public Decimal Subtotal { get; set; }
        public Decimal Tax { get; set; }

        /// <summary> Only the subtotal and tax are kept; the terminal charges the subtotal. </summary>
        public void SetWithAmounts(Decimal subtotal, Decimal tax, Decimal cashAmount, Decimal cashTax, Decimal cardTax, Decimal cashback, Decimal cardAmount)
        {
            Subtotal = subtotal;
            Tax = tax;
        }
    }

    public class CardInformation
    {
        public string CardPan { get; set; }
        public string PanFirst2 { get; set; }
        public string PaymentBrand { get; set; }
    }

    public class Receipt
    {
        public string AsPlainText { get; }

        public Receipt(string plainText)
        {
            AsPlainText = plainText;
        }
    }

    public class Payment
    {
        public string Currency { get; set; }
        public AmountTotals RequestedAmounts { get; set; }
        public AmountTotals Amounts { get; set; }
        public decimal PaymentAmount { get; set; }
        public string AppSpecificData { get; set; }
        public CardInformation CardInformation { get; set; }
        public AuthorizationResult? AuthResult { get; set; }
        public TransactionType? TransactionType { get; set; }
        public string PaymentId { get; set; }
        public string AuthCode { get; set; }
        public string TerminalId { get; set; }
        public string MerchantId { get; set; }
        public string ReferenceLocalPaymentId { get; set; }
        public string RetrievalReferenceNumber { get; set; }
        public string ExpiryDate { get; set; }
        public Dictionary<ReceiptType, Receipt> Receipts { get; set; }

        public static Payment Create() => new Payment();
    }
}
