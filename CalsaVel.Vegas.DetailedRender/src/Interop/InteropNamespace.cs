// DetailedRenderHolderView.cs names the namespace CalsaVel.Interop with a using directive; it uses no type of it.
namespace CalsaVel.Interop
{
}
