namespace BriraVan.Basicos
{
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class Proxy
    {
    }
}
