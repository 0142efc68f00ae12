/*
 * Receives callbacks from the Verifone SDK by overriding the CommerceListener2 handlers, and for
 * most events writes a success or failure line followed by the event's status, type and message to
 * the console. For a few events it also acts on the two collaborators given to the constructor.
 * PSDKHandler is told about state changes (connection started, session started, payment complete
 * or aborted, teardown) and carries responses back to the SDK. ExternalListener receives JSON
 * objects serialized from model classes. Completed payments and single-payment transaction queries
 * become a ReturnValues message whose amounts come from PSDKHelper.GetTransactionTotal and whose
 * shop fields come from AppSettings.
 */
using Fleck;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;
using System.Configuration;
using Peltanex.PSDKIntegration.Helpers;
using Peltanex.PSDKIntegration.Models;
using VerifoneSdk;

namespace Peltanex.PSDKIntegration.Listeners
{
    public class PSDKListener : CommerceListener2
    {
        /// <summary>
        /// Receives state notifications and carries responses back to the SDK, such as the
        /// amount-adjusted reply and the user input answer.
        /// </summary>
        private readonly PSDKHandler handler_;
        /// <summary>
        /// Destination for every JSON message this listener produces, through
        /// TransactionJsonResponse.
        /// </summary>
        private readonly ExternalListener externalListener_;

        public PSDKListener(PSDKHandler handler, ExternalListener externalListener) {
            handler_ = handler;
            externalListener_ = externalListener;
        }

        public override void HandleAmountAdjustedEvent(AmountAdjustedEvent sdk_event)
        {
            // A response is generated and returned through the handler only when the event type
            // matches AmountAdjustedEvent.EVENT_TYPE, and this happens before logging. The check
            // does not depend on Status, so a failed event of that type is still answered.
            if (sdk_event.Type == AmountAdjustedEvent.EVENT_TYPE)
            {
                AmountAdjustedEventResponse resp = sdk_event.GenerateAmountAdjustedEventResponse();
                CommerceResponse commerceResponse = AmountAdjustedEventResponse.AsCommerceResponse(resp);
                handler_.RespondCommerceEvent(commerceResponse);
            }

            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("AmountAdjustedEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("AmountAdjustedEvent: ", "Failure.\n");
            }
            // A null Type or Message is replaced with the text "(null)". Plain string
            // concatenation would print nothing for null, so the placeholder makes an absent value
            // visible in the log.
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleBasketAdjustedEvent(BasketAdjustedEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("BasketAdjustedEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("BasketAdjustedEvent: ", "Failure.\n");
            }
            // Unlike the other handlers, Type is not substituted here, so a null type prints as an
            // empty value after "Type :".
            string type = sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleBasketEvent(BasketEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("BasketEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("BasketEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleCardInformationReceivedEvent(CardInformationReceivedEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("CardInformationReceivedEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("CardInformationReceivedEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleCommerceEvent(CommerceEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("CommerceEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("CommerceEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleDeviceManagementEvent(DeviceManagementEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("DeviceManagementEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("DeviceManagementEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        /// <summary>
        /// Device vitals events produce no console output and no action.
        /// </summary>
        public override void HandleDeviceVitalsInformationEvent(DeviceVitalsInformationEvent sdk_event)
        {
        }

        public override void HandleHostAuthorizationEvent(HostAuthorizationEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("HostAuthorizationEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("HostAuthorizationEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleHostFinalizeTransactionEvent(HostFinalizeTransactionEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("HostFinalizeTransactionEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("HostFinalizeTransactionEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleLoyaltyReceivedEvent(LoyaltyReceivedEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("LoyaltyReceivedEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("LoyaltyReceivedEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleNotificationEvent(NotificationEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                // Login, action-required and TMS-update notifications fall into empty branches and
                // get only the generic success line. Only STATUS_CONNECTION_LOST does anything
                // further.
                if(sdk_event.NotificationType == NotificationType.UTIL_MSG_ACTION_REQUIRED)
                {
                } else if (sdk_event.NotificationType == NotificationType.LOGIN)
                {
                } else if (sdk_event.NotificationType == NotificationType.TMS_UPDATE_SUCCESSFUL)
                {
                } else if(sdk_event.NotificationType == NotificationType.STATUS_CONNECTION_LOST)
                {
                    ConsoleHelper.UpdateConsole("Connection Lost", "Connecion to terminal device lost\n");

                    // The external listener gets a ConnectionLostOrFailed message (code 4) only
                    // when the handler reports that no payment is processing. Teardown happens in
                    // both cases, after that message is sent.
                    if (!handler_.PaymentProcessing())
                    {
                        ConnectionLostOrFailed error = new ConnectionLostOrFailed(4, "Connection to payment terminal lost.", true);
                        externalListener_.TransactionJsonResponse(JObject.FromObject(error));
                    }

                    handler_.TearDown();
                }
                ConsoleHelper.UpdateConsole("NotificationEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("NotificationEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandlePaymentCompletedEvent(PaymentCompletedEvent sdk_event)
        {
            // Card information is read before the status check. An OK event with no card
            // information does not count as success: it is not PENDING_FINALIZATION either, so it
            // lands in the abort branch below.
            CardInformation cardInfo = sdk_event.Payment.CardInformation;
            if (sdk_event.Status == StatusCode.STATUS_OK && cardInfo != null)
            {
                ConsoleHelper.UpdateConsole("PaymentCompletedEvent - new: ", "Payment Success.\n");
                // PaymentComplete runs before the try block. The handler records completion even
                // if storing the sale or building the JSON later throws.
                handler_.PaymentComplete();

                Payment p = sdk_event.Payment;
                AuthorizationResult result = p.AuthResult.Value;

                try
                {
                    // The sale is stored before the response is built. Any exception from storing,
                    // from computing totals, from building ReturnValues or from sending is caught
                    // below and only logged, so the external listener then receives no message for
                    // this payment.
                    handler_.StoreSale(p.AppSpecificData, p.PaymentId);
                    (long subtotal, long taxAmt) = PSDKHelper.GetTransactionTotal(p);

                    // Most fixed fields are constants (AuthFlg "49", BonusAmt "0", empty strings).
                    // Shop and currency fields come from AppSettings, which yields null for a
                    // missing key. Amounts are the longs from GetTransactionTotal rendered as
                    // strings, for example 1000 and 240. Type casts the SDK's numeric transaction
                    // type straight into MessageType. Result is 32 for Authorized or Offline and 0
                    // for any other result. PrintNormal is null when the event has no receipt.
                    ReturnValues values = new ReturnValues
                    {
                        Accumulator = 0,
                        Currency = ConfigurationManager.AppSettings["Currency"],
                        Display = sdk_event.Message,
                        IssuerId = 0,
                        LocalModeData = new LocalModeData
                        {
                            Id = cardInfo.PanFirst2,
                            Amount = subtotal.ToString(),
                            VatAmt = taxAmt.ToString(),
                            Ref = p.ReferenceLocalPaymentId,
                            RetRef = p.RetrievalReferenceNumber,
                            Expiry = p.ExpiryDate,
                            AuthFlg = "49",
                            SchemeRef = p.PaymentId,
                            RetailId = p.MerchantId,
                            Auth2 = p.AuthCode,
                            BonusAmt = "0",
                            CharStr = "",
                            CkSum = "",
                            CrdProd = cardInfo.PaymentBrand,
                            FinInst = "",
                            IssuOther = "",
                            Pan = cardInfo.CardPan,
                            TermId = p.TerminalId,
                            AppLabel = cardInfo.PaymentBrand
                        },

                        Type = (MessageType)p.TransactionType.Value,
                        MerchantType = ConfigurationManager.AppSettings["MerchantType"],
                        Result = (result == AuthorizationResult.Authorized || result == AuthorizationResult.Offline) ? 32 : 0,
                        PrintNormal = sdk_event.Receipt?.AsPlainText,
                        LocationNumber = ConfigurationManager.AppSettings["LocationNumber"],
                        PrintSignature = "",
                        SellerNumber = ConfigurationManager.AppSettings["SellerNumber"],
                        ShopAddress = ConfigurationManager.AppSettings["ShopAddress"],
                        ShopCity = ConfigurationManager.AppSettings["ShopCity"],
                        ShopName = ConfigurationManager.AppSettings["ShopName"],
                        SoftwareNumber = ConfigurationManager.AppSettings["SoftwareNumber"],
                    };

                    

                    // JObject.FromObject serializes the public members of ReturnValues with
                    // Json.NET's default rules.
                    JObject jsonResponse = JObject.FromObject(values);
                    externalListener_.TransactionJsonResponse(jsonResponse);
                } catch (Exception e)
                {
                    // The exception message and stack trace are printed as the title of the
                    // console line.
                    ConsoleHelper.UpdateConsole(e.Message + e.StackTrace, "Failure.\n");
                }
                
            }
            else if (sdk_event.Status == StatusCode.STATUS_PENDING_FINALIZATION)
            {
                // Pending finalization only sets the handler's GetLastTransaction flag. Nothing is
                // sent to the external listener from this branch.
                handler_.GetLastTransaction = true;
            }
            else
            {
                // Covers every other outcome, including OK without card information. The payment
                // is aborted first, and then a TransactionNotification with code 5 is sent.
                handler_.AbortPayment();

                JObject jsonResponse = JObject.FromObject(new TransactionNotification(5));
                externalListener_.TransactionJsonResponse(jsonResponse);

                ConsoleHelper.UpdateConsole("PaymentCompletedEvent: ", "Payment Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandlePrintEvent(PrintEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                // Each receipt in the dictionary is sent as its own PrintMerchantReceipt message
                // with code 6, whatever its ReceiptType key. An empty dictionary sends nothing but
                // still logs success.
                foreach (KeyValuePair<ReceiptType, Receipt> pair in sdk_event.Receipts)
                {
                    JObject jsonResponse = JObject.FromObject(new PrintMerchantReceipt(6, pair.Value.AsPlainText));
                    externalListener_.TransactionJsonResponse(jsonResponse);
                }

                ConsoleHelper.UpdateConsole("PrintEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("PrintEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleReceiptDeliveryMethodEvent(ReceiptDeliveryMethodEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("ReceiptDeliveryMethodEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("ReceiptDeliveryMethodEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleReconciliationEvent(ReconciliationEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("ReconciliationEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("ReconciliationEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleReconciliationsListEvent(ReconciliationsListEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("ReconciliationsListEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("ReconciliationsListEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleStatus(Status status)
        {
            if (status.StatusCode == StatusCode.STATUS_OK)
            {
                // Only an OK status whose Type is exactly "STATUS_INITIALIZED" marks the
                // connection as started. Other OK statuses are just logged.
                if(status.Type == "STATUS_INITIALIZED")
                {
                    handler_.ConnectionStarted();
                }
                ConsoleHelper.UpdateConsole("Status: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("Status: ", "Failure.\n");
                // Any non-OK status tears the handler down before the status is logged.
                handler_.TearDown(); // kill the listener service
            }
            // Type and Message are passed through without the "(null)" substitution used by the
            // event handlers.
            string statusType = status.Type.ToString();
            ConsoleHelper.UpdateConsoleWithEvent(status.StatusCode.ToString(), statusType, status.Message);
        }

        public override void HandleStoredValueCardEvent(StoredValueCardEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("StoredValueCardEvent: ", "Success.\n");
            }
            else
            {
                ConsoleHelper.UpdateConsole("StoredValueCardEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleTransactionEvent(TransactionEvent sdk_event)
        {

            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("TransactionEvent: ", "Success.\n");
                // Types are matched as exact strings. SESSION_STARTED notifies the handler,
                // TRANSACTION_NOTIFICATION forwards the event message with code 4, and
                // LOGIN_COMPLETED asks the handler to display device information. Any other type
                // is only logged.
                if (sdk_event.Type == "SESSION_STARTED")
                {
                    handler_.SessionStarted();
                }
                else if (sdk_event.Type == "TRANSACTION_NOTIFICATION")
                {
                    JObject jsonResponse = JObject.FromObject(new TransactionNotification(4, sdk_event.Message));
                    externalListener_.TransactionJsonResponse(jsonResponse);

                } else if(sdk_event.Type == "LOGIN_COMPLETED")
                {
                    handler_.DisplayDeviceInformation();
                }
            }
            else
            {
                ConsoleHelper.UpdateConsole("TransactionEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleTransactionQueryEvent(TransactionQueryEvent sdk_event)
        {
            // Only a query that returns exactly one payment is used. Zero or several payments
            // leave p null, so the failure branch is taken.
            Payment p = sdk_event.Payments.Count == 1 ? sdk_event.Payments[0] : null;
            CardInformation cardInfo = p?.CardInformation;
            

            if (sdk_event.Status == StatusCode.STATUS_OK && cardInfo != null && p != null)
            {
                ConsoleHelper.UpdateConsole("TransactionQueryEvent: ", "Success.\n");

                ConsoleHelper.UpdateConsole("PaymentCompletedEvent: ", "Payment Success.\n");
                // This repeats the completed-payment path, but without a try/catch. An exception
                // from StoreSale, GetTransactionTotal or serialization leaves this method without
                // sending a response or logging the event details.
                handler_.PaymentComplete();


                AuthorizationResult result = p.AuthResult.Value;
                

                handler_.StoreSale(p.AppSpecificData, p.PaymentId);

                
                (long subtotal, long taxAmt) = PSDKHelper.GetTransactionTotal(p);

                // Built like the completed-payment message, with these differences: Display is the
                // query event's message, AppLabel is not set, and PrintNormal comes from the
                // payment's Merchant receipt, or is null when there is no receipts dictionary or
                // no merchant entry.
                ReturnValues values = new ReturnValues
                {
                    Accumulator = 0,
                    Currency = ConfigurationManager.AppSettings["Currency"],
                    Display = sdk_event.Message,
                    IssuerId = 0,
                    LocalModeData = new LocalModeData
                    {
                        Id = cardInfo.PanFirst2,
                        Amount = subtotal.ToString(),
                        VatAmt = taxAmt.ToString(),
                        Ref = p.ReferenceLocalPaymentId,
                        RetRef = p.RetrievalReferenceNumber,
                        Expiry = p.ExpiryDate,
                        AuthFlg = "49",
                        SchemeRef = p.PaymentId,
                        RetailId = p.MerchantId,
                        Auth2 = p.AuthCode,
                        BonusAmt = "0",
                        CharStr = "",
                        CkSum = "",
                        CrdProd = cardInfo.PaymentBrand,
                        FinInst = "",
                        IssuOther = "",
                        Pan = cardInfo.CardPan,
                        TermId = p.TerminalId
                    },

                    Type = (MessageType)p.TransactionType.Value,
                    MerchantType = ConfigurationManager.AppSettings["MerchantType"],
                    Result = (result == AuthorizationResult.Authorized || result == AuthorizationResult.Offline) ? 32 : 0,
                    PrintNormal = p.Receipts?.GetValueOrDefault(ReceiptType.Merchant)?.AsPlainText,
                    LocationNumber = ConfigurationManager.AppSettings["LocationNumber"],
                    PrintSignature = "",
                    SellerNumber = ConfigurationManager.AppSettings["SellerNumber"],
                    ShopAddress = ConfigurationManager.AppSettings["ShopAddress"],
                    ShopCity = ConfigurationManager.AppSettings["ShopCity"],
                    ShopName = ConfigurationManager.AppSettings["ShopName"],
                    SoftwareNumber = ConfigurationManager.AppSettings["SoftwareNumber"],
                };
                
                JObject jsonResponse = JObject.FromObject(values);
                
                externalListener_.TransactionJsonResponse(jsonResponse);
            }
            else
            {
                ConsoleHelper.UpdateConsole("TransactionQueryEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }

        public override void HandleUserInputEvent(UserInputEvent sdk_event)
        {
            if (sdk_event.Status == StatusCode.STATUS_OK)
            {
                ConsoleHelper.UpdateConsole("UserInputEvent: ", "Success.\n");

                // Every OK user input request is answered with the TerminalPassword setting marked
                // as confirmed, whatever the prompt is. The answer goes back to the SDK through
                // the handler's RequestInput.
                UserInputEventResponse response = sdk_event.GenerateUserInputEventResponse();
                response.Values(new Values { Value = ConfigurationManager.AppSettings["TerminalPassword"], IsConfirmed = true });
                handler_.RequestInput(response);
            }
            else
            {
                // A failed input event gets no answer, only the failure line and event details.
                ConsoleHelper.UpdateConsole("UserInputEvent: ", "Failure.\n");
            }
            string type = sdk_event.Type == null ? "(null)" : sdk_event.Type;
            string status = sdk_event.Status.ToString();
            string message = sdk_event.Message == null ? "(null)" : sdk_event.Message;
            ConsoleHelper.UpdateConsoleWithEvent(status, type, message);
        }
    }
}
