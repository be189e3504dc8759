/*
 * Declares sign-in calls: log in with an email address and password, query the logged-in state,
 * log out with a plain bool result, and register from a table of inputs.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface ILogin {
        SolriVan.iService.WebService.Services.Login.LoginContactResult LoginContact(string loginEmailAddress, string givenPassword);
        
        SolriVan.Shared.iService.Objects.Contacts.LoginLoggedInResult LoginLoggedIn();
        
        bool LoginLogout();
       
        BoolWithErrorsResult LoginRegister(Sample.StringTable<string> inputs);
    }
}

#pragma warning restore 1591
