using RegulationEditor.Models;

namespace RegulationEditor.Client
{
    /// <summary>
    /// The email and password that ApiClient signs in with.
    /// </summary>
    public class ApiCredentials : Credentials
    {
        public ApiCredentials(string email, string password)
        {
            Email = email;
            Password = password;
        }
    }
}
