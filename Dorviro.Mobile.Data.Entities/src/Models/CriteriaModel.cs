/*
 * Pairs a criterion name and integer value with a SwitchBoardMatrix, and does not derive from
 * BaseModel.
 */
namespace Dorviro.Mobile.Data.Entities.Models
{
    public class CriteriaModel
    {
        public string Criteria { get; set; }
        public int CriteriaValue { get; set; }
        public SwitchBoardMatrix SwitchBoard { get; set; }
    }
}
