namespace VALNOTEC.Registration.Key
{
    public enum KeyExpirationType
    {
        None = 0,
        FromStartDay = 3,
        ExpirationDate = 6,
        ByUsage = 9
    }
}
