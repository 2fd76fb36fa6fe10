using System;

namespace ZvitInterface
{
    /// <summary>How a document is moved between periods (None: not moved).</summary>
    public enum DocMoveType
    {
        None = 0,
        Move = 1
    }

    /// <summary>How a document is open: not for editing, or for editing (b=1, b=2).</summary>
    public enum DocState
    {
        ReadOnly = 0,
        SingleEdit = 1,
        ShareEdit = 2
    }

    /// <summary>Status of a document card (CARD.STATUS).</summary>
    public enum DocStt
    {
        Sent = 1,
        Confirm = 2
    }

    /// <summary>
    /// Send state of a document (CARD.STATE, CARDJOURNALOPER.OPERTYPE). The GOV receipts are in
    /// ascending order; 9 (rejected), 10 (accepted) and 12 (no journal) are written as plain numbers.
    /// </summary>
    public enum DocSendStt : short
    {
        SignByDirector = 1,
        SignByBuhAndDirector = 2,
        SignByKeyBuhAndKeyDirector = 3,
        AnswerGovQry = 4,
        FileExchangeTrans = 5,
        GOVMsg = 6,
        GOVFirstKvt = 7,
        GOVSecondKvt = 8,
        GOVAnswer = 11,
        IMPORTEDFROMZVB = 13,
        GOVThirdKvt = 35,
        InErpQeue = 40,
        RecIACKStatus = 41
    }

    /// <summary>Flags of an open electronic form document.</summary>
    [Flags]
    public enum DocFlags
    {
    }

    /// <summary>Kinds of unread documents whose operations are marked as read.</summary>
    public enum UreadDocType
    {
        InReceipt = 0,
        OutReceipt = 1,
        InProcessDoc = 2,
        InCorrespondence = 3
    }

    /// <summary>Bits of CARD.BITS.</summary>
    [Flags]
    public enum CardBits : uint
    {
        SrcDocExist = 1,
        FormRNN = 2
    }

    /// <summary>Part of a form a government query belongs to.</summary>
    public enum ZFormPart
    {
        zprDoc = 0
    }
}
