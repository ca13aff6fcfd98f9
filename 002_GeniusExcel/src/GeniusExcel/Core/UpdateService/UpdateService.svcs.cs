namespace GeniusExcel.Core.UpdateService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void UpdateAvailableCompletedEventHandler(object sender, UpdateAvailableCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetDownloadPathCompletedEventHandler(object sender, GetDownloadPathCompletedEventArgs e);
}
