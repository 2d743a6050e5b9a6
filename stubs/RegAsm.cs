// Stand-in for regasm.exe: there is no COM here, so it only reads the assembly name of the given
// file and says that it registered it, or with /u unregistered it.
using System;
using System.Reflection;

namespace NullAdapterInstall.Stubs
{
    class RegAsm
    {
        static int Main(string[] args)
        {
            try
            {
                AssemblyName name = AssemblyName.GetAssemblyName(args[0]);

                if (Array.IndexOf(args, "/u") >= 0)
                    Console.WriteLine("Types unregistered successfully: " + name.FullName);
                else
                    Console.WriteLine("Types registered successfully: " + name.FullName);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("RegAsm : error : " + ex.Message);
                return 100;
            }
        }
    }
}
