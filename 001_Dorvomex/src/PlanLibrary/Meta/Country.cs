/*
 * Country codes whose implicit integer values follow declaration order, plus ALL and Other.
 */
namespace Dorvomex.PlanLibrary.Meta;

public enum Country
{
    AE, AT, AU, BE, BG, BR, CA, CH, CN, CZ, DE, DK, ES, FR, HK, UK, GB, IT, LU, NL, NO, PL, SE, SG, SI, US, ALL, Other, PR,
    BOL, CHL, CRI, FRA, GBR, COL, ECU, GTM, MEX, PER, ESP, GER, ITA
}
