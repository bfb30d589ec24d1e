// The vector formats of the SDK; none is part of this component.
namespace ImageGear.Formats.Vector
{
}
