// Stand-in for the tools' platform library (RSG.Platform), which can't be had.
// BuildManager indexes its name tables by these values and uses them as bit positions,
// so the order must stay as it is.
namespace RSG.Platform
{
    public enum Platform
    {
        Independent,
        Win32,
        Win64,
        PS3,
        Xbox360,
        PS4,
        XboxOne
    }
} // RSG.Platform
