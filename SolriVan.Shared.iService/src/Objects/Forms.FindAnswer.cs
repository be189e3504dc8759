/*
 * Registers a built-in form, sample-findanswers, whose single template serves three responses
 * chosen by the form field: an HTML page when the field is empty, JavaScript when it is js, and
 * CSS when it is css. The page links back to its own address with ?form=css and ?form=js, so one
 * registration yields the page and both of its assets. The script sets up AngularJS controllers
 * for login, topic and article browsing, asking a question, history, details and subscriptions.
 * They share the login state in iservice.loggedIn and reload when its contactID changes, and the
 * topic controller broadcasts its topic list to the question controller.
 */
namespace SolriVan.Shared.iService.Objects
{
  public partial class Forms
  {
    /// <summary>
    /// Takes no input and passes four arguments to BuiltInForm: the form id, a description, the
    /// template text and null. The template's $if -fieldregex'form'=...$ blocks use the anchored
    /// patterns ^$, ^js$ and ^css$. No value can match more than one of these, so each request
    /// selects at most one section. A form value that matches none of the patterns falls outside
    /// every block.
    /// </summary>
    public static void BuiltInFindAnswer() 
    {
      // In this verbatim string a doubled quote becomes a single quote in the output, so
      // src=""File.aspx reaches the browser as src="File.aspx. The topic loader sums countRecurse
      // bottom-up: it walks the list backwards and adds each topic's total to its parent's. This
      // gives whole-subtree totals only when every child comes after its parent. For example, with
      // A(2), its child B(3) and B's child C(1) in that order, C makes B 4 and then B makes A 6.
      // ForgetSend builds '$' + 'value -passwordreset(guid)$', so the token never appears whole in
      // this template and is sent literally inside the reset URL.
      BuiltInForm("sample-findanswers", "Demonstration usage of Find Answers variables in angular form.", @"
$if -fieldregex'form'='^$'$
<!DOCTYPE html>
<html xmlns:ng=""http://angularjs.org"" id=""ng-app"" ng-app=""iService"">
<head>
  <title>Find Answer Demonstration</title>
  $include -placeholder'common-head' -indent'  '$
  <link rel=""stylesheet"" href=""$value -rootpath$f/$value -formid$?form=css"" />
  <script> 
    var rootPath = '$value -rootpath$';
  </script>
</head>
<body ng-controller=""ControllerBody"">
  <div ng-cloak class=""page"" ng-controller=""ControllerFALogin"" iservice-id-prefix=""'Login'"">
    <div ng-show=""iservice.loggedIn.isLoggedIn"">
      Hello {{ iservice.loggedIn.contactName }}<br>
      <button id=""logout"" ng-click=""Logout()"">Logout</button>
    </div>
    <form ng-show=""!iservice.loggedIn.isLoggedIn"" name=""login"" action="""" method=""POST"" onsubmit=""return false;"">
      You're Logged Out.<br>
      <input type=""text"" name=""name"" ng-model=""emailAddress"" placeholder=""Email Address"" value=""""><br>
      <input type=""password"" name=""password"" ng-model=""password"" placeholder=""Password"" value=""""><br>
      <button id=""login"" ng-click=""Login()"">Login</button><br>
      <span class=""nglink"" ng-click=""ForgotPassword()"">Forgot Password</span><br>
      <span class=""nglink"" ng-click=""RegisterStart()"">Register New Account</span>
    </form>
    <div ng-show=""register && !iservice.loggedIn.isLoggedIn"" class=""register page"">
      <div class=""register-account-user-form"">
        $include -placeholder'registration'$
      </div>
      <button ng-attr-id=""{{idPrefix}}registerSend"" class=""submit-button"" ng-click=""RegisterSubmit('div.register-account-user-form')"">Submit</button> &nbsp;
      <span ng-attr-id=""{{idPrefix}}registerCancel"" class=""nglink"" ng-click=""RegisterCancel()"">Cancel</span>
    </div>
    <div ng-show=""forgot && !iservice.loggedIn.isLoggedIn"" class=""password-reset page"">
      <div class=""password-reset-main-content"">
        Please enter the email address associated with your iService account.<br>
        We will send you a link so you can change your password.<br>
        <input type=""text"" value="""" class=""text reset-email inputbox"" ng-model=""reset.email""><br>
        <button ng-attr-id=""{{idPrefix}}forgotSend"" class=""submit-button"" ng-click=""ForgetSend()"">Submit</button><br>
        <span ng-attr-id=""{{idPrefix}}forgotCancel"" class=""nglink"" ng-click=""ForgetCancel()"">Cancel</span>
      </div>        
      <div class=""fade""></div>
    </div>
    <div ng-show=""sent && !iservice.loggedIn.isLoggedIn"" class=""password-reset page"">
      <div class=""password-reset-main-content"">
        Password reset confirmation email has been sent to the address:<br>
        <div class=""reset-address"">{{reset.email}}</div>
        Please follow the included instructions, then click to <span ng-attr-id=""{{idPrefix}}forgotRefresh"" class=""nglink"" ng-click=""ForgetRefresh()"">Refresh</span> this page.
      </div>        
      <div class=""fade""></div>
    </div>
    <div ng-cloak ng-repeat=""error in errors"" class=""error-messages"">{{ error }}</div>
    <div grey-out ng-show=""Loading() || ResetRunning()""></div>
  </div>
  <div class=""page find-answers"" ng-controller=""ControllerFindAnswers"" iservice-id-prefix=""'FindAnswers'"">
    <h2>Topic List</h2>
    <table ng-cloak>
      <tr><th>Segment</th><th>Topic Name</th><th>Number of Articles</th><tr>
      <tr ng-repeat=""topic in topicList""><td>{{topic.segmentName}}</td><td><span class=""nglink"" ng-click=""ShowTopic(topic)"">{{topic.name}}</span></td><td>{{topic.count}} ({{topic.countRecurse}})</td></tr>
    </table>
    <div class=""article-list"" ng-cloak ng-show=""selectedTopic"">
      <h2>Article List ({{selectedTopic.segmentName}} -&gt; {{selectedTopic.name}})</h2>
      <label><input type=""checkbox"" name=""checkbox"" ng-model=""recursive"" value=""value"" ng-change=""ShowTopic(selectedTopic)"">Include Sub Topics</label><br>
      Keyword Search <input type=""text"" ng-model=""searchString"" value=""""><button name=""search"" ng-click=""ShowTopic(selectedTopic)"">Search</button><br>
      <table ng-show=""articleList.length"">
        <tr><th>Subject</th><th>Topic</th><th>View Count</th><th>Rating</th></tr>
        <tr ng-repeat=""article in articleList""><td><span class=""nglink"" ng-click=""ShowArticle(article)"">{{article.subject}}</span></td><td>{{article.topicName}}</td><td>{{article.viewCount}}</td><td>{{article.rating}}</td></tr>
      </table>
      <span ng-show=""!articleList.length"">No Articles</span>
    </div>
    <div class=""article-details"" ng-cloak ng-show=""selectedArticle"">
      <h2>Article Details</h2>
      <span class=""label"">Subject:</span> {{ selectedArticle.subject }}<br>
      <span class=""label"">Date:</span> {{ selectedArticle.date | amDateFormat:'YYYY-MM-DD h:mm:ss A' }}<br>
      <span class=""label"">Creator:</span> {{ selectedArticle.creatorName }}<br>
      <span class=""label"">Rating:</span> {{ selectedArticle.rating }}<br>
      <span class=""label"">View Count:</span> {{ selectedArticle.viewCount }}<br>
      <div ng-show=""selectedArticle.attachments.length"" class=""attachments"">
        <span class=""label"">Attachments:</span>
        <p ng-repeat=""file in selectedArticle.attachments""><a href=""{{rootPath}}File.aspx?interactionID={{selectedArticle.id}}&fileID={{file.attachmentID}}"">{{file.name}}</a></p>
      </div>
      <span class=""label"">Question:</span><div class=""article-body"" ng-bind-html=""selectedArticle.questionSafe""></div>
      <span class=""label"">Answer:</span><div class=""article-body"" ng-bind-html=""selectedArticle.answerSafe""></div>
    </div>
    <div grey-out ng-show=""Searching()||Loading()""></div>
  </div>
  <div class=""page"" ng-controller=""ControllerAskAQuestion"" iservice-id-prefix=""'AAQ'"">
    <h2>Contact Us</h2>
    Pick a topic: 
    <select ng-cloak class=""topic"" ng-model=""details.topicID"" ng-options=""topic.id as topic.option for topic in topicList""></select>
    <div ng-cloak ng-show=""details.topicID"">
      <div ng-show=""!iservice.loggedIn.isLoggedIn"">
        From <input type=""text"" ng-model=""destEmail"" placeholder=""Your Email Address"" value=""""><br>
      </div>
      <div ng-show=""iservice.loggedIn.isLoggedIn"">
        From <select ng-cloak ng-model=""destEmail"" ng-options=""login.name as login.name for login in iservice.loggedIn.logins""></select><br>
      </div>
      <input type=""text"" ng-model=""details.subject"" placeholder=""Subject"" value=""""><br>
      <textarea id=""AaqBody"" ckeditor ng-model=""details.bodyHtml""></textarea> 
      <div iservice-id-prefix=""'Case'"">
        <div class=""interaction-property-list"" ng-repeat=""group in caseProperties"" iservice-id-prefix=""'Group'"">
          <div class=""interaction-property"" ng-class=""InteractionPropertyClass(property)"" ng-repeat=""property in group.properties"" ng-controller=""ControllerPropertyProperty"" ng-include=""PropertyUrl(property)""></div>
        </div>
      </div>
      <div class=""interaction-property-list"" ng-repeat=""group in properties"" iservice-id-prefix=""'Group'"">
        <div class=""interaction-property"" ng-class=""InteractionPropertyClass(property)"" ng-repeat=""property in group.properties"" ng-controller=""ControllerPropertyProperty"" ng-include=""PropertyUrl(property)""></div>
      </div>
      <button id=""submit"" ng-show=""!result"" ng-click=""Submit()"">Submit</button>
      <span ng-show=""result"">Your question was submitted.  Ref #{{ result }}.</span>
      <div ng-cloak ng-repeat=""error in errors"" class=""error-messages"">{{ error }}</div>
    </div>
    <div grey-out ng-show=""Searching()""></div>
  </div>
  <div ng-cloak ng-show=""iservice.loggedIn.isLoggedIn"" class=""page"" ng-controller=""ControllerMyHistory"" iservice-id-prefix=""'History'"">
    <h2>My History</h2>
    <div ng-cloak class=""customer-history"">
      <div class=""page-links"">Page: <span ng-repeat=""page in pageNums"" iservice-id-prefix=""'Page'""><span ng-attr-id=""{{idPrefix}}link"" ng-class=""PageLinkClass(page)"" ng-click=""SelectPage(page)"">{{page}}</span> </span></div>
      $include -placeholder'history-display' -indent'      '$
      <div ng-cloak ng-show=""Getting()"">Loading</div>
      <div grey-out ng-show=""Getting()""></div>
    </div>
  </div>
  <div ng-cloak ng-show=""iservice.loggedIn.isLoggedIn"" class=""page my-details interaction-property-list"" ng-controller=""ControllerMyDetails"" iservice-id-prefix=""'Details'"">
    <h2>My Details</h2>
    <div class=""segment"" ng-cloak ng-repeat=""segment in segments"" ng-class=""{ 'not-first': $index }"">
      <h3>{{ segment.name }}</h3>
      <div class=""properties-left"">
        <div ng-repeat=""property in segment.properties"" class=""interaction-property"" ng-class=""InteractionPropertyClass(property)"" ng-controller=""ControllerPropertyProperty"" ng-include=""PropertyUrl(property)""></div>
      </div>
      <div ng-repeat=""logins in [segment.logins]"" ng-include=""'property-logins.html'""></div>
    </div>
    <button ng-cloak class=""save"" ng-attr-id=""{{idPrefix}}save"" type=""button"" ng-click=""SaveClick()"">Save Details</button>
    <div ng-cloak ng-show=""Getting()"">Loading</div>
    <div grey-out ng-show=""Getting() || Saving()""></div>
  </div>
  <div ng-cloak ng-show=""iservice.loggedIn.isLoggedIn"" class=""page subscriptions"" ng-controller=""ControllerMySubscriptions"" iservice-id-prefix=""'Subscriptions'"">
    <h2>My Subscriptions</h2>
    <h3 ng-cloak>Mailing Lists</h3>
    <table ng-cloak>
      <tr><th>List Name</th><th>Description</th><th>Member Of</th></tr>
      <tr ng-repeat=""list in lists"" iservice-id-prefix=""'List'"">
        <td>{{ list.name }}</td><td>{{ list.description }}</td>
        <td><input ng-attr-id=""{{idPrefix}}IsOn"" type=""checkbox"" ng-model=""list.isOnList""></td>
      </tr>
      <tr ng-show=""!lists.length""><td colspan=""3"">No Mailing Lists</td></tr>
    </table>
    <h3 ng-cloak>Campaigns</h3>
    <table ng-cloak>
      <tr><th>Name</th><th>Description</th><th>Member Of</th></tr>
      <tr ng-repeat=""campaign in campaigns"" iservice-id-prefix=""'Campaign'"">
        <td>{{ campaign.name }}</td><td>{{ campaign.description }}</td>
        <td><input ng-attr-id=""{{idPrefix}}IsOn"" type=""checkbox"" ng-model=""campaign.isOnList""></td>
      </tr>
      <tr ng-show=""!campaigns.length""><td colspan=""3"">No Campaigns</td></tr>
    </table>
    <h3 ng-cloak>Subscribed Articles</h3>
    <table ng-cloak>
      <tr><th>Topic</th><th>Subject</th><th>Stay Subscribed</th></tr>
      <tr ng-repeat=""article in articles"" iservice-id-prefix=""'Article'"">
        <td>{{ article.topic }}</td><td>{{ article.subject }}</td>
        <td><input ng-attr-id=""{{idPrefix}}IsOn"" type=""checkbox"" ng-model=""article.isOnList""></td>
      </tr>
      <tr ng-show=""!articles.length""><td colspan=""3"">No Articles</td></tr>
    </table>
    <button ng-cloak class=""save"" ng-attr-id=""{{idPrefix}}save"" type=""button"" ng-click=""SaveClick()"">Save Subscriptions</button>
    <div ng-cloak ng-show=""Getting()"">Loading</div>
    <div grey-out ng-show=""Getting() || Saving()""></div>
  </div>
  $include -placeholder'interaction-properties' -indent'  '$
  $include -placeholder'common-javascript' -indent'  '$
  <script src=""$value -rootpath$f/$value -formid$?form=js""></script>
</body>
</html>
$endif$$if -fieldregex'form'='^js$'$$header -filetype(js)$
var app = angular.module('iService', ['iService.ng', 'iService.directive', 'ngSanitize', 'ngRoute', 'angularMoment']);
var loggedIn = $json -loginloggedin$; 
iservice.ProcessLogin(loggedIn);
app.controller('ControllerFALogin', ['$scope', '$http', function ($scope, $http) {
  $scope.Login = function () {
    $scope.errors = [];
    $scope.Loading = iservice.Login($http, $scope.emailAddress, $scope.password, function (data) {
      $scope.errors = data.errors;
      if (data.errors && data.errors.length) return;
      iservice.ProcessLogin(data.loggedIn);
    });
  }
  $scope.Logout = function () {
    $scope.errors = [];
    $scope.Loading = iservice.Logout($http, function (data) {
      iservice.ProcessLogin(data.loggedIn);
    }); 
  }
  $scope.RegisterStart = function () {
    $scope.register = true;
  }
  $scope.RegisterSubmit = function (selector) {
    var inputs = {};
    $(selector + ' :input').each(function (index) {
      inputs[$(this).attr('name')] = $(this).val();
    });
    $scope.errors = [];
    $scope.LoginRunning = iservice.LoginRegister($http, inputs, function (data) {
      $scope.errors = data.errors;
      if (data.errors && data.errors.length) return;
      iservice.ProcessLogin(data.loggedIn);
      $scope.register = false;
    });
  }
  $scope.RegisterCancel = function () {
    $scope.register = false;
  }
  $scope.ForgotPassword = function () {
    $scope.forgot = true;
  }
  $scope.ForgetCancel = function () {
    $scope.forgot = false;
  }
  $scope.ForgetSend = function () {
    var protocol = window.location.protocol;
    var host = window.location.host;
    var pathname = window.location.pathname;
    var dirname = pathname.substring(0, pathname.lastIndexOf('/') + 1);
    var resetUrl = protocol + '//' + host + dirname + rootPath + 'PasswordReset.aspx?confirm=$' + 'value -passwordreset(guid)$';
    $scope.errors = [];
    $scope.ResetRunning = iservice.PasswordResetSend($http, $scope.reset.email, resetUrl, function (data) {
      $scope.errors = data.errors;
      if (data.errors && data.errors.length) return;
      $scope.forgot = false;
      $scope.sent = true;
    });
  }
  $scope.ForgetRefresh = function () {
    window.location = window.location;
  }
}])
.controller('ControllerFindAnswers', ['$scope', '$http', '$sce', '$rootScope', function ($scope, $http, $sce, $rootScope) {
  $scope.recursive = true;
  $scope.topicList = [];
  function LoadTopics() {
    $scope.Loading = iservice.FindAnswerTopics($http, function (data) {
      var topics = data.topics;
      $scope.topicList = topics;
      var topicByID = {};
      for (var i = 0; i < topics.length; i++) { topicByID[topics[i].id] = topics[i]; }
      for (var i = topics.length - 1; i >= 0; i--) {
        var topic = topics[i];
        var parent = topicByID[topic.parentID];
        if (parent) parent.countRecurse += topic.countRecurse;
      }
      $rootScope.$broadcast('topicList', topics);
    });
  }
  LoadTopics();
  $scope.$watch('iservice.loggedIn.contactID', function(newValue, oldValue) {
    $scope.selectedTopic = undefined;
    $scope.selectedArticle = undefined;
    $scope.articleList = undefined;
    LoadTopics();
  });
  $scope.ShowTopic = function (topic) {
    $scope.selectedTopic = topic;
    $scope.Searching = iservice.FindAnswerArticles($http, topic.id, $scope.searchString, $scope.recursive, 1, 1000, null, function (data) {
      iservice.SanitizeHistoryRows(data.interactions);
      $scope.articleList = data.interactions;
    });
  }
  function FixFilePath(article, member) {
    iservice.SanitizeInlineImageAttachments(article, member, article.attachments);
    article[member] = article[member].split('src=""File.aspx?interactionID=').join('src=""$value -rootpath$File.aspx?interactionID=');
  }
  $scope.ShowArticle = function (article) {
    $scope.selectedArticle = article;
    $scope.Searching = iservice.FindAnswerDetails($http, article.id, function (data) {
      $scope.selectedArticle = data;
      FixFilePath(data, 'question');
      FixFilePath(data, 'answer');
      data.questionSafe = $sce.trustAsHtml(data.question);
      data.answerSafe = $sce.trustAsHtml(data.answer);
    });
  }
}])
.controller('ControllerAskAQuestion', ['$scope', '$http', function ($scope, $http) {
  $scope.topicList = [];
  $scope.details = { topicID: '' };
  $scope.$on('topicList', function (event, topics) {
    $scope.topicList = topics;
  });
  $scope.$watch('details.topicID', function(newValue, oldValue) {
    $scope.Searching = iservice.FindAnswerTopicProperties($http, $scope.details.topicID, function (data) {
      iservice.SanitizePropertyGroups(data.properties);
      $scope.properties = data.properties;
      iservice.SanitizePropertyGroups(data.caseProperties);
      $scope.caseProperties = data.caseProperties;
    });
  });
  $scope.Submit = function () {
    $scope.errors = [];
    $scope.details.properties = iservice.CollectProperties($scope.properties);
    $scope.details.caseProperties = iservice.CollectProperties($scope.caseProperties);
    $scope.Searching = iservice.FindAnswerAAQSubmit($http, $scope.destEmail, $scope.details, function (data) {
      $scope.errors = data.errors;
      if (data.errors && data.errors.length) return;
      $scope.result = data.resultID;
    });
  }
}])
.controller('ControllerMyHistory', ['$scope', '$http', function ($scope, $http) {
  InstallControllerSortPaged($scope, { column: 'dateObj', ascend: false }, 10);
  $scope.HistoryChildrenFunc = iservice.FindAnswerHistoryChildren;
  $scope.HistoryDetailsFunc = iservice.FindAnswerHistoryDetails;
  function LoadHistory() {
    $scope.NewRows([]);
    $scope.Getting = iservice.FindAnswerHistoryThreads($http, function (data) {
      iservice.SanitizeHistoryRows(data.history);
      for (var i = 0; i < data.history.length; i++) data.history[i].children = undefined;
      $scope.NewRows(data.history);
    });
  }
  LoadHistory();
  $scope.$watch('iservice.loggedIn.contactID', function(newValue, oldValue) {
    LoadHistory();
  });
}])
.controller('ControllerMyDetails', ['$scope', '$http', function ($scope, $http) {
  function LoadDetails() {
    $scope.segments = [];
    $scope.Getting = iservice.FindAnswerMyDetails($http, function (data) {
      iservice.SanitizePropertyGroups(data.properties);
      $scope.segments = data.properties;
    });
  }
  LoadDetails();
  $scope.$watch('iservice.loggedIn.contactID', function(newValue, oldValue) {
    LoadDetails();
  });
  $scope.SaveClick = function () {
    var properties = {
      properties: iservice.CollectProperties($scope.segments),
      setLogins: true,
      logins: iservice.CollectLogins($scope.segments)
    };
    $scope.Saving = iservice.FindAnswerMyDetailsSet($http, properties, function (data) {
      
    });
  };
}])
.controller('ControllerMySubscriptions', ['$scope', '$http', function ($scope, $http) {
  function LoadSubscriptions() {
    $scope.segments = [];
    $scope.Getting = iservice.FindAnswerMySubscriptions($http, function (data) {
      $scope.lists = data.lists;
      $scope.campaigns = data.campaigns;
      $scope.articles = data.articles;
    });
  }
  LoadSubscriptions();
  $scope.$watch('iservice.loggedIn.contactID', function(newValue, oldValue) {
    LoadSubscriptions();
  });
  $scope.SaveClick = function () {
    var subscriptions = {
      listIDs: iservice.CollectItemIDs($scope.lists, 'id', 'isOnList'),
      campaignIDs: iservice.CollectItemIDs($scope.campaigns, 'id', 'isOnList'),
      articleIDs: iservice.CollectItemIDs($scope.articles, 'id', 'isOnList')
    };
    $scope.Saving = iservice.FindAnswerMySubscriptionsSet($http, subscriptions, function (data) {
      if (data.errors && data.errors.length) return;
      $scope.lists = data.lists;
      $scope.campaigns = data.campaigns;
      $scope.articles = data.articles;
    });
  };
}]);
$endif$$if -fieldregex'form'='^css$'$$header -filetype(css)$
.page { margin: 3px; border: 2px solid #f00; padding: 5px; position: relative; }
.find-answers table th { font-weight: bold; padding-right: 5px; }
.find-answers table td { border: 1px solid #000; padding: 2px; }
.label { font-size: 10px; line-height: 16px; font-weight: bold; color: #888888; font-family: Verdana, Geneva, Arial, sans-serif; text-decoration: none; }
textarea[ckeditor] { width: 100%; height: 200px; }
.article-body { border: 4px solid #888888; padding: 10px; }
.subscriptions th { padding: 2px 10px 2px 2px; }
.subscriptions td { padding: 2px 10px 2px 2px; border: 1px solid #888; }
button.save { margin-top: 10px; padding: 10px; }
$endif$
", null);
    }
  }
}
