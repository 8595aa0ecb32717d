/*
 * Keeps the input geometry plus a copy turned by the negated, folded main rotation, which Fit
 * compares assets against.
 */
using Utils;
using Geometry.Float;
using Dorvomex.RevitAsset.Asset;

namespace Planning.FitRevitAsset
{
    public class Input
    {
        public FitGeometry FitGeometry    { get; set; }
        public FitGeometry RotatedFitGeometry    { get; set; }
        public double Rotation    { get; set; } = 0;

        public Input( FitGeometry fitGeometry )
        {
            FitGeometry = fitGeometry;
            // Rotation must be set before the copy is rotated; main rotation 1.2 folds to about
            // -0.37, giving Rotation 0.37.
            SetRotation();
            RotatedFitGeometry = FitGeometry.DeepCopy();
            RotatedFitGeometry.Rotate( Rotation );
        }

        private void SetRotation()
        {
            double rotation = FitGeometry.Boundary.MainRotation();
            if ( rotation > Constants.Half_Pi / 2 )//pi / 4
                rotation = -( Constants.Half_Pi - rotation );
            Rotation = -rotation;
        }
    }
}
