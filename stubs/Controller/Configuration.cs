// Stand-in for the controller's configuration domain (DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration):
// its mastership only.
namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration
{
    using DRAVEVIO.Robotics.Paint.Logging;

    /// <summary>Mastership of a controller domain: one holder at a time, freed by a restart.</summary>
    public class Mastership
    {
        private readonly string _domain;
        private bool _held;

        internal Mastership(string domain)
        {
            _domain = domain;
        }

        /// <summary>Gives the mastership unless it is already held.</summary>
        public bool RequestMaster()
        {
            if (_held)
            {
                return false;
            }

            _held = true;
            Log.Msg(Log.Severity.WarnUser, _domain + " master granted");
            return true;
        }

        public void ReleaseMaster()
        {
            _held = false;
        }
    }

    /// <summary>The configuration domain of the controller.</summary>
    public class ConfigurationDomain : Mastership
    {
        internal ConfigurationDomain()
            : base("Configuration")
        {
        }
    }
}
