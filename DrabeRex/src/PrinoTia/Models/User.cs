namespace PrinoTia.Model.Models
{
    /// <summary>
    /// The locally registered user: AbUserId holds the user id (a uuid or a customer id).
    /// </summary>
    public class User
    {
        public User()
        {
        }

        public string AbUserId { get; set; }

        public string Email { get; set; }
    }
}
