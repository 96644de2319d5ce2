/*
 * Defines the shape of an easing curve: one double in, one double out.
 */
namespace Obrotro.DesktopViewer
{
    public delegate double EasingFunction(double val);
}
