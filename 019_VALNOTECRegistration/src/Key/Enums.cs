namespace VALNOTEC.Registration.Key
{
}
