namespace Peltanex.PSDKIntegration.Models
{
    /// <summary> RPC message types. </summary>
    public enum MessageType
    {
        /// <summary> A purchase transaction. </summary>
        Purchase = 0,

        /// <summary> Reversal of a purchase. </summary>
        Reversal = 1,

        /// <summary> Transaction mode finish. </summary>
        HandleLocalMode = 2,

        /// <summary> Reconciliation transaction. </summary>
        Reconciliation = 3,

        /// <summary> Check the driver status. </summary>
        CheckStatus = 4,

        /// <summary> Cancel a pending request. </summary>
        CancelRequest = 5,

        /// <summary> Error message. </summary>
        ErrorMessage = 10,

        /// <summary> Refund transaction. </summary>
        Refund = 20,

        /// <summary> Payment history query. </summary>
        History = 30
    }

    /// <summary>
    /// Values 48 and 49 are the character codes of '0' and '1'.
    /// </summary>
    internal enum transModes : short
    {
        MODE_NORMAL = 48,
        MODE_REQ_PREV = 49
    }

    /// <summary>
    /// Most values are single character codes, for example 0x30 is '0'.
    /// </summary>
    internal enum transTypes : short
    {
        TRANS_NONE = 0x00,
        TRANS_PURCHASE = 0x30,
        TRANS_RETURN_GOODS = 0x31,
        TRANS_REVERSAL = 0x32,
        TRANS_CASHBACK = 0x33,
        TRANS_DEPOSIT = 0x38,
        TRANS_WITHDRAWAL = 0x39,
        TRANS_LOYALTY = 0x73
    }

    /// <summary>
    /// Each code packs two character codes into a short, for example 0x3130 is "10". ADM_CUSTOM
    /// uses 0x7FFF, the largest value a short can hold.
    /// </summary>
    internal enum adminCodes : short
    {
        ADM_NONE = 0x00,

        ADM_STORED_PRINT = 0x3030,
        ADM_HOST_COM_TEST = 0x3031,
        ADM_CPY_LAST_RECON = 0x3032,

        ADM_RECONCILIATION = 0x3130,
        ADM_BALANCE = 0x3135,
        ADM_PRINT_X_REPORT = 0x3136,
        ADM_PRINT_Z_REPORT = 0x3137,
        ADM_START_OFFL_SEND = 0x3138,
        ADM_PRINT_TURNOVER = 0x3139,

        ADM_PRINT_LAST_RECP = 0x3730,
        ADM_PRINT_ERRORLOG = 0x3731,
        ADM_PRINT_PARAMLIST = 0x3732,
        ADM_PRINT_PROG_INFO = 0x3733,
        ADM_PRINT_ACT_CARDS = 0x3734,
        ADM_PRINT_OFFL_INFO = 0x3735,
        ADM_PRINT_COMSTATUS = 0x3736,
        ADM_PRINT_ECRSTATUS = 0x3737,

        ADM_SENDLOGS = 0x3930,
        ADM_STARTSWLOAD = 0x3931,
        AMD_START_PPREP_SND = 0x3938,

        ADM_CUSTOM = 0x7FFF
    }
}
