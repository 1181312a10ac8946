/*
 * Pairs a file extension with an icon value for it.
 */
namespace ObsaTra.Models
{
    public class FileIcons
    {
        public string Icon { get; set; }
        public string Extension { get; set; }
    }
}
