/*
 * Builds acceptance ranges for area, bounding-box width and height, and aspect ratio from a
 * footprint polygon, each derived around the footprint's own value.
 */
using Utils;
using Geometry;

namespace Planning.Filters
{
    public class SpatialFilter
    {
        public Domain  AreaDomain        { get; set; }
        public Domain  XSizeDomain       { get; set; }
        public Domain  YSizeDomain       { get; set; }
        public Domain  AspectRatioDomain { get; set; }

        /// <summary>
        /// The footprint step also sets the shared aspect-ratio multiplier before using it.
        /// </summary>
        public void SetAll( PFPolygon boundary )
        {
            SetDomainFromFootprint( boundary );
            SetDomainFromArea( boundary );
        }

        private void SetDomainFromArea( PFPolygon footprint )
        {
            double area = footprint.Area();
            // The area is rounded to a whole number before the domain is built with a 0.2 factor.
            AreaDomain = Common.DomainFromCenter( Common.ToRoundedLong( area ), 0.2 );
        }

        private void SetDomainFromFootprint( PFPolygon footprint )
        {
            PFBoundingBox boundingBox = new( footprint );
            long          sizeX       = boundingBox.DiffX(), sizeY = boundingBox.DiffY();
            XSizeDomain = Common.DomainFromCenter( sizeX, PlanFitSettings.percentageSizingDeviation );
            YSizeDomain = Common.DomainFromCenter( sizeY, PlanFitSettings.percentageSizingDeviation );
            SetDomainAspectRatio( sizeX, sizeY, footprint );
        }

        private void SetDomainAspectRatio( long sizeX, long sizeY, PFPolygon footprint )
        {
            AdjustMaxAspectRatioMultiplication(sizeX, sizeY, footprint);
            // Dividing after casting to double keeps the ratio fractional, e.g. 10000 by 5000
            // gives 2 instead of integer division.
            double aspectRatio    = sizeX / (double) sizeY;
            double aspectRatioMin = aspectRatio / PlanFitSettings.MaxAspectRatioMultiplication;
            double aspectRatioMax = aspectRatio * PlanFitSettings.MaxAspectRatioMultiplication;
            // Bounds are stored times 1000 as longs; ratio 2 with multiplier 1.5 gives 1333 to
            // 3000.
            AspectRatioDomain = new Domain( (long) ( aspectRatioMin * 1000 ), (long) ( aspectRatioMax * 1000 ) )
                ;
        }

        /// <summary>
        /// A bounding box whose area equals the rounded polygon area means the footprint fills its
        /// box, which gets the tighter multiplier 1.5 instead of 2; the value is written to shared
        /// settings.
        /// </summary>
        private void AdjustMaxAspectRatioMultiplication( long sizeX, long sizeY, PFPolygon footprint )
        {
            if ( sizeX * sizeY == Common.ToRoundedLong( footprint.Area() ) )
            {
                PlanFitSettings.MaxAspectRatioMultiplication = 1.5;
                return;
            }

            PlanFitSettings.MaxAspectRatioMultiplication = 2;
        }
    }
}
