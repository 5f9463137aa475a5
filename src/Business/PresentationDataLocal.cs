/*
 * Model of the locally stored presentation list that Settings reads and writes as JSON: an
 * optional main presentation id and, per presentation, its name, portfolio flag, the version
 * loaded and a list of known versions.
 */
namespace Presentation_App.Business;

public class PresentationDataLocal
{
    public class Presentation
    {
        public string PresentationId { get; set; }
        public string Name { get; set; }

        public int? Position { get; set; }

        public bool ShowInProductPortfolio { get; set; }

        public bool HasVersion
        {
            get
            {
                return (Versions != null && Versions.Any());
            }
        }

        public VersionInfo LatestVersion
        {
            get
            {
                if (Versions == null || !Versions.Any())
                {
                    return null;
                }

                // Picks the entry with the greatest Version; for versions 2, 5 and 3 it returns 5.
                return Versions.OrderByDescending(i => i.Version).FirstOrDefault();
            }
        }

        public int VersionLoaded { get; set; }
        public string VersionNameLoaded { get; set; }
        public List<VersionInfo> Versions { get; set; } = new List<VersionInfo>();

        public override string ToString()
        {
            return $"PresentationID: {PresentationId} Name: {Name} ShowInProductPortfolio: {ShowInProductPortfolio}";
        }
    }

    public string MainPresentationId { get; set; }
    public List<Presentation> Presentations { get; set; } = new List<Presentation>();
    public string JsonMSD5 { get; set; }

    /// <summary>
    /// True both when the list is null and when it has no entries.
    /// </summary>
    public bool IsEmpty
    {
        get
        {
            if (Presentations != null && Presentations.Any())
            {
                return false;
            }

            return true;
        }
    }
}
