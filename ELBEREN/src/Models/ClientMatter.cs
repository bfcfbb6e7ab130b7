/*
 * One client-matter entry: numeric id, client number and name, matter number and name, and a spare
 * field.
 */
namespace ELBEREN.Models
{
    public class ClientMatter
    {
        public int Id { get; set; }

        public string ClientNo { get; set; }

        public string ClientName { get; set; }

        public string MatterNo { get; set; }

        public string MatterName { get; set; }

        public string SpareField { get; set; }
    }
}
