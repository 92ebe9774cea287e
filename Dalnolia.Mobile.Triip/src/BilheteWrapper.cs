namespace Dalnolia.Mobile.Triip
{
    //Esse obhjeto é usado tanto na tela de bilhetes a embarcar e a desembarcar
    public class BilheteWrapper : OpAssist.Shared.MultiSelectItem
    {
        /// <summary>
        /// Database key of the ticket, passed back when boarding or disembarking.
        /// </summary>
        public string Id { get; set; }
        public string Codigo { set; get; }
        public string Nome { set; get; }
        public string Poltrona { get; set; }
    }
}
