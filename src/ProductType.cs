/// <summary>
/// No explicit values: members number from 0 in order, so reordering changes their integers.
/// </summary>
public enum ProductType
{
    Freemium, // Free and Paymium Both 
    Paymium, //Paymium
	Premium, // Buy game Once
	Free, // Free from App Store
    WebDemo, //Free WebDemo
    DroidInvestigator
}
