using System.Collections.Generic;


namespace IxtaLia
{
    public class ParamBuilder
    {

        public List<ParamStruct> LiveData;
        public ParamBuilder()
        {
            LiveData = new List<ParamStruct>();
        }



        public void paramAdd(string pramNameNoDash, string pramWarningTextOnFail, bool isRequiredForRun = true, bool shouldBeHiddenlikePassword = false)
        {

            ParamStruct pm = new ParamStruct
            {
                pramName = pramNameNoDash,
                pramWarning = pramWarningTextOnFail,
                isrequired = isRequiredForRun,
                shouldBeHidden = shouldBeHiddenlikePassword
            };
            LiveData.Add(pm);
        }


        public class ParamStruct
        {
            public string pramName { get; set; }
            public string pramWarning { get; set; }
            public bool isrequired { get; set; }
            public bool shouldBeHidden { get; set; }
            public string returnedData { get; set; }


        }
    }
}
