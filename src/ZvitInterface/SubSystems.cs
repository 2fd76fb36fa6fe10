using System;

namespace ZvitInterface
{
    /// <summary>
    /// The program's subsystems (modules). Values are single bits so that admin subsystems can be
    /// combined (SubSysAdmin | SubSysAdminLocalOptions); a value prints as its own name (Pay, not
    /// "NONE, Pay" as a [Flags] enum would). NONE is the same value as None.
    /// </summary>
    public enum SubSystems
    {
        None = 0,
        NONE = None,
        Regform = 1 << 0,
        Zp = 1 << 1,
        Nal = 1 << 2,
        Zup = 1 << 3,
        Doverenosti = 1 << 4,
        Import = 1 << 5,
        Pib = 1 << 6,
        Notisec = 1 << 7,
        SrvSign = 1 << 8,
        SrvNal = 1 << 9,
        SrvServerNal = 1 << 10,
        IND = 1 << 11,
        PFU_EPZ = 1 << 12,
        PFU_ZVIT = 1 << 13,
        BALANCE = 1 << 14,
        BALANCEFOP = 1 << 15,
        Pay = 1 << 16,
        OMB = 1 << 17,
        CashRegisters = 1 << 18,
        RepsUSCOff = 1 << 19,
        SubSysAdmin = 1 << 20,
        SubSysAdminLocalOptions = 1 << 21,
        _135449 = 1 << 22,
        _159744 = 1 << 23,
        _159745 = 1 << 24
    }

    /// <summary>Optional features (modes) of a subsystem; only passed through to IGlobalConfig.</summary>
    public enum SubSystemMods
    {
    }
}
