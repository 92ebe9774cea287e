namespace Dalnolia.Mobile.Triip
{
    // 1 = Leitor de código de barras, QR Code, 2 = Inserção manual, 3 = Seleção de uma lista
    public enum AnttTipoEntrada
    {
        /// <summary>
        /// Values start at 1, so a default of zero matches no member.
        /// </summary>
        LeitorCodigoBarras = 1,
        InsercaoManual = 2,
        SelecaoLista = 3
    }
}
