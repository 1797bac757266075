namespace Quabenor.Outlook.AddIn.Util
{
    /// <summary>
    /// Holds a pass phrase and an initial vector for the client's encryption.
    /// </summary>
    internal class CryptoBox
    {
        private readonly string passPhrase;
        private readonly string initVector;

        public CryptoBox(string passPhrase, string initVector)
        {
            this.passPhrase = passPhrase;
            this.initVector = initVector;
        }
    }
}
