namespace GeniusExcel.Core.UserAccessASMX
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void LogOnCompletedEventHandler(object sender, LogOnCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetAccessKeyCompletedEventHandler(object sender, GetAccessKeyCompletedEventArgs e);
}
