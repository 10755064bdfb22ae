/*
 * Lists the two kinds of data model: Contractor and Service.
 */
namespace VALNOTEC.ProPricer.Data
{
    public enum DataModelType
    {
        Contractor,
        Service
    }
}
