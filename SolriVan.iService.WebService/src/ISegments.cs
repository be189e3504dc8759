/*
 * Declares read-only segment calls: list all segments or fetch one by ID.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface ISegments {
        SolriVan.iService.WebService.Services.Segments.SegmentsGetAllResult SegmentsGetAll();
        
        SolriVan.Shared.iService.Objects.Segments.SegmentsGetByIDResult SegmentsGetByID(string segmentID);
    }
}

#pragma warning restore 1591
