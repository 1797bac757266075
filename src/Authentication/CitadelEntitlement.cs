/*
 * Immutable pair of a numeric id and a code, both fixed by the constructor.
 */
namespace Quabenor.Outlook.AddIn.Authentication
{
    public class CitadelEntitlement
    {
        public int Id { get; private set; }
        public string Code { get; private set; }
        public CitadelEntitlement(int id, string code)
        {
            this.Id = id;
            this.Code = code;
        }
    }
}
