// Stand-in for Xamarin.Mac's CoreGraphics (not Apple's or Xamarin's code): the rectangle and
// size types that the app builds its window from.
namespace CoreGraphics
{
    public struct CGRect
    {
        public CGRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
        public double Left => X;
        public double Top => Y;
    }

    public struct CGSize
    {
        public CGSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }
}
