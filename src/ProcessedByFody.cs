/*
 * Holds the weaving tool and Costura versions as string constants.
 */
using System.Runtime.CompilerServices;
using System.Security;

class ProcessedByFody
{
    internal const string FodyVersion = "6.2.0.0";
    internal const string Costura = "4.1.0.0";
}
