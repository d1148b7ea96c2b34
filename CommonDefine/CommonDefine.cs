namespace CommonDefine
{
    /// <summary>
    /// The host's validation code service, handed to every plug-in by InitPlug.
    /// </summary>
    public interface ITLValidateCode
    {
    }

    /// <summary>
    /// The host's card-type table, handed to every plug-in by InitPlug.
    /// </summary>
    public interface ITLGameChargeMgr
    {
        /// <summary>
        /// The card type's id, or -1 when the name is unknown.
        /// </summary>
        int GetCardTypeIdByCardName(string cardName);

        /// <summary>
        /// Adds the card type and gives its new id.
        /// </summary>
        int AddCardType(string cardName);
    }
}
