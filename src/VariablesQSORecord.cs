/*
 * A plain record with no behaviour: every field is public and starts at its default, null for the
 * strings and zero for the numbers.
 */
namespace ZalleDor
{
    /// <summary>
    /// One contact. The fields are the columns of tblcontacts, under the same names.
    /// </summary>
    public class VariablesQSORecord
    {
        /// <summary>
        /// fldPrimaryKey and fldPoints are the only fields that are not strings.
        /// </summary>
        public int fldPrimaryKey;
        public string fldAge, fldARCI, fldBand, fldCall, fldCategory, fldCheck, fldClass, fldComments, fldComputerName,
            fldContestID, fldContinent, fldCountryDXCC, fldCountryWorked, fldCountyR, fldCountyS, fldCQZone, fldDateStr,
            fldFists, fldFrequency, fldFuture1, fldFuture2, fldGridR, fldGridS, fldIARUZone, fldInitials, fldIOTA,
            fldITUZone, fldLightHouse, fldMode, fldModeContest, fldNameR, fldNameS, fldOperator, fldOther1, fldOther2,
            fldOther3, fldOther4, fldOther5, fldOther6, fldOther7, fldOther8;
        /// <summary>
        /// Points are held as a number, while frequency, times and dates stay text, as in
        /// fldDateStr and fldTimeOnStr.
        /// </summary>
        public double fldPoints;
        public string fldPower, fldPrecedence, fldPrefix, fldPropMode, fldQSLConfByR, fldQSLConfByS, fldQSLR, fldQSLS,
            fldQTHGroup, fldRstR, fldRstS, fldSatName, fldSection, fldSerialNoR, fldSerialNoS, fldSPC, fldSPCNum,
            fldState, fldStation, fldTenTen, fldTimeOffStr, fldTimeOnStr, fldTransmitterID;
    }
}
