/*
 * Data holders for e-mail results: one found address with its source file, path, domain and user
 * parts, and two stats classes that declare no members.
 */
namespace ObsaTra.Models
{
    public class EmailDetail
    {
        public int SrNo { get; set; }
        public string EmailId { get; set; }
        public string SourceFile { get; set; }
        public string SourcePath { get; set; }
        public string Domain { get; set; }
        public string User { get; set; }
    }

    public class EmailDomainStats
    {
    }

    public class EmailUserStats
    {
    }
}
