// Stand-in for the controller's configuration domain (DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration):
// its mastership only.
namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration
{
    /// <summary>The configuration domain of the controller.</summary>
    public class ConfigurationDomain : Mastership
    {
        internal ConfigurationDomain()
            : base("Configuration")
        {
        }
    }
}
