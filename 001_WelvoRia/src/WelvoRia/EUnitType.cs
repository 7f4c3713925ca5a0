namespace WelvoRia
{
    /// <summary>
    /// The kind of unit on the settings page (CTransponderSetup). SetUnitType picks the 6G kinds
    /// from the unit's replies; the third-party kinds choose the power/gain tables. The report
    /// (CTransponderSetup.Report.cs, where this enum is spelt EUNITTYPE) adds the product names; a name
    /// that means a kind already listed shares its value.
    /// </summary>
    public enum EUnitType
    {
        EUnknown,
        UNIT_UNKNOWN = EUnknown,
        EDir, EOmni, ENimhDir, ENimhOmni, EPa5, EVa5, EPat7Omni, EPat7Dir, EPat7IWand, EProsOTL, ETrx6, ETrx12,
        EUT_nano, EUT_nanoPlus, EUT_nanoDC, EUT_nanoPlusBasic, EUT_nano_nXPdr,
        Manual,
        EvoLogics_USBL_S2S_18_34, EvoLogics_USBL_S2S_10_16, SonULM_S2S_6_16, IXSea_Oceano, IXBlue_CX,
        IXBlue_GPS_Virtual_Transponder, Ixmebex_Micro_Ranger_ShortBase, Ixmebex_Micro_Ranger_LongBase,
        NOC_HLF5_beacon, NOC_HLF6_responder, RJE_ABSIS_Mini,
        COMPATT6, COMPATT7, LPT, LPT7, HPT, KA9Q, WSM, WSM6PLUS, NANOOEM, MRT, DIVETRACK,
        NANO = EUT_nano,
    }
}
