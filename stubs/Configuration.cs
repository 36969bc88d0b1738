// Stand-in for the tools' configuration library (RSG.Base.Configuration), which can't be had.
// The caller fills the branches and their targets, as the tools' configuration would.
using System.Collections.Generic;

namespace RSG.Base.Configuration
{
    public interface IProject
    {
        IDictionary<string, IBranch> Branches { get; }
    }

    public interface IBranch
    {
        string Build { get; }
        IDictionary<RSG.Platform.Platform, object> Targets { get; }
    }

    public class ConfigProject : IProject
    {
        public IDictionary<string, IBranch> Branches { get; } = new Dictionary<string, IBranch>();
    }

    public class ConfigBranch : IBranch
    {
        public string Build { get; set; }
        public IDictionary<RSG.Platform.Platform, object> Targets { get; } = new Dictionary<RSG.Platform.Platform, object>();
    }
} // RSG.Base.Configuration
