namespace Example
{
    using System;
    using KNmPigceBD;

    /// <summary>
    /// Plays the library's COM caller: Example.exe HOST PORT USER PASSWORD. A COM client would
    /// create the class by its ProgId, KNmPigceBD.KNmPigce; there is no COM here, so it is created
    /// directly.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmPigce server = new KNmPigce();
            server.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + error);
            if (result == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

                int recsOut;
                object parameters = new object[] { "1001" };
                object ownerData = "";
                object records = server.AS_GetRecords("dspEmpleados", -1, out recsOut, 0,
                    "SELECT * FROM empleados WHERE cod_empl = :cod_empl", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + records);
            }
            server.Dispose();
        }
    }
}
