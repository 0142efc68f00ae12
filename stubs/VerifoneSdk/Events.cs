// Stand-in for the terminal's SDK (see PaymentSdk.cs): the listener, its events and the responses.
using System.Collections.Generic;

namespace VerifoneSdk
{
    /// <summary> Receives every event of the SDK; the integration overrides each handler. </summary>
    public abstract class CommerceListener2
    {
        public abstract void HandleAmountAdjustedEvent(AmountAdjustedEvent sdk_event);
        public abstract void HandleBasketAdjustedEvent(BasketAdjustedEvent sdk_event);
        public abstract void HandleBasketEvent(BasketEvent sdk_event);
        public abstract void HandleCardInformationReceivedEvent(CardInformationReceivedEvent sdk_event);
        public abstract void HandleCommerceEvent(CommerceEvent sdk_event);
        public abstract void HandleDeviceManagementEvent(DeviceManagementEvent sdk_event);
        public abstract void HandleDeviceVitalsInformationEvent(DeviceVitalsInformationEvent sdk_event);
        public abstract void HandleHostAuthorizationEvent(HostAuthorizationEvent sdk_event);
        public abstract void HandleHostFinalizeTransactionEvent(HostFinalizeTransactionEvent sdk_event);
        public abstract void HandleLoyaltyReceivedEvent(LoyaltyReceivedEvent sdk_event);
        public abstract void HandleNotificationEvent(NotificationEvent sdk_event);
        public abstract void HandlePaymentCompletedEvent(PaymentCompletedEvent sdk_event);
        public abstract void HandlePrintEvent(PrintEvent sdk_event);
        public abstract void HandleReceiptDeliveryMethodEvent(ReceiptDeliveryMethodEvent sdk_event);
        public abstract void HandleReconciliationEvent(ReconciliationEvent sdk_event);
        public abstract void HandleReconciliationsListEvent(ReconciliationsListEvent sdk_event);
        public abstract void HandleStatus(Status status);
        public abstract void HandleStoredValueCardEvent(StoredValueCardEvent sdk_event);
        public abstract void HandleTransactionEvent(TransactionEvent sdk_event);
        public abstract void HandleTransactionQueryEvent(TransactionQueryEvent sdk_event);
        public abstract void HandleUserInputEvent(UserInputEvent sdk_event);
    }

    public enum NotificationType
    {
        UTIL_MSG_ACTION_REQUIRED,
        LOGIN,
        TMS_UPDATE_SUCCESSFUL,
        STATUS_CONNECTION_LOST
    }

    /// <summary> Every event has a status, a type and a message. </summary>
    public class CommerceEvent
    {
        public StatusCode Status { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }

    public class AmountAdjustedEvent : CommerceEvent
    {
        public const string EVENT_TYPE = "AMOUNT_ADJUSTED";

        public AmountAdjustedEventResponse GenerateAmountAdjustedEventResponse() => new AmountAdjustedEventResponse();
    }

    public class BasketAdjustedEvent : CommerceEvent { }
    public class BasketEvent : CommerceEvent { }
    public class CardInformationReceivedEvent : CommerceEvent { }
    public class DeviceManagementEvent : CommerceEvent { }
    public class DeviceVitalsInformationEvent : CommerceEvent { }
    public class HostAuthorizationEvent : CommerceEvent { }
    public class HostFinalizeTransactionEvent : CommerceEvent { }
    public class LoyaltyReceivedEvent : CommerceEvent { }
    public class ReceiptDeliveryMethodEvent : CommerceEvent { }
    public class ReconciliationEvent : CommerceEvent { }
    public class ReconciliationsListEvent : CommerceEvent { }
    public class StoredValueCardEvent : CommerceEvent { }
    public class TransactionEvent : CommerceEvent { }

    public class NotificationEvent : CommerceEvent
    {
        public NotificationType NotificationType { get; set; }
    }

    public class PaymentCompletedEvent : CommerceEvent
    {
        public Payment Payment { get; set; }
        public Receipt Receipt { get; set; }
    }

    public class PrintEvent : CommerceEvent
    {
        public Dictionary<ReceiptType, Receipt> Receipts { get; set; }
    }

    public class TransactionQueryEvent : CommerceEvent
    {
        public List<Payment> Payments { get; set; }
    }

    public class UserInputEvent : CommerceEvent
    {
        public UserInputEventResponse GenerateUserInputEventResponse() => new UserInputEventResponse();
    }

    public class CommerceResponse { }

    public class AmountAdjustedEventResponse : CommerceResponse
    {
        public static CommerceResponse AsCommerceResponse(AmountAdjustedEventResponse response) => response;
    }

    public class TransactionEventResponse : CommerceResponse
    {
        public static CommerceResponse AsCommerceResponse(TransactionEventResponse response) => response;
    }

    public class Values
    {
        public string Value { get; set; }
        public bool IsConfirmed { get; set; }
    }

    public class UserInputEventResponse
    {
        internal Values Given { get; private set; }

        public void Values(Values values)
        {
            Given = values;
        }
    }
}
