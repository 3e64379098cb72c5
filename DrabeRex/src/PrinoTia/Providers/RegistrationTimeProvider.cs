namespace PrinoTia.Model.Providers
{
    /// <summary>
    /// Time source of the local registration.
    /// </summary>
    public class RegistrationTimeProvider
    {
    }
}
