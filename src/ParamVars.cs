namespace IxtaLia
{
    public class ParamVars
    {
        public static bool paramGood = true;
        public static ParamBuilder paramBuilder = new ParamBuilder();

    }
}
