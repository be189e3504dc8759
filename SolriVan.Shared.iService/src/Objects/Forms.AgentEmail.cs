using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace SolriVan.Shared.iService.Objects {
  public partial class Forms {
    /// <summary>
    /// Registers the built-in "webapp-agentemail" form. A single template string serves every view
    /// of the form, and the request's "form" field picks which section is rendered.
    /// </summary>
    public static void BuiltInAgentEmail() {
      // The template is split into $if -fieldregex'form'=...$ blocks: "js" for the shared script,
      // empty for the agent page, "css", "submit" for the post result, "properties", and "admin".
      // The blocks test distinct exact patterns, so each request renders exactly one of them.
      // Renaming a value means changing both its block and every "?form=" URL in the markup.
      BuiltInForm("webapp-agentemail", "Reusable part of Agent Email form.",
        "$if -fieldregex'form'='^js$'$$header -filetype(js)$\r\n\r\n" + 
        "if (typeof config === 'undefined') config = {};\r\n" + 
        "if (typeof config.segmentID === 'undefined') config.segmentID = '2';\r\n" + 
        "if (typeof config.mailboxMap === 'undefined') config.mailboxMap = {};\r\n" + 
        "if (typeof config.mailingLists === 'undefined') config.mailingLists = [];\r\n" + 
        "if (typeof config.expectingResponse === 'undefined') config.expectingResponse = false;\r\n" + 
        "var loggedIn = $json -loginloggedin$;\r\niservice.ProcessLogin(loggedIn);\r\n\r\n" + 
        "var app = angular.module('isv', ['iService.base', 'iService.ng', 'iService.directive', 'ui.date']);\r\n\r\n" + 
        "app.controller('ControllerBody', ['$scope', '$http', '$timeout', function ($scope, $http, $timeout) {\r\n" + 
        "  $scope.iservice = iservice;\r\n" + 
        "  $scope.segmentID = config.segmentID;\r\n" + 
        "  $scope.rootPath = rootPath;\r\n" + 
        "  $scope.config = config;\r\n" + 
        "  $scope.details = { expectingResponse: config.expectingResponse, bodyHtml: '' };\r\n" + 
        "  $scope.uploads = [];\r\n" + 
        "  $scope.search = {};\r\n" + 
        "  $scope.dateOptions = { dateFormat: 'yy-mm-dd', changeMonth: true, changeYear: true, selectDefaultDate: false, defaultDate: null };\r\n" + 
        "  function LoadTopics() {\r\n" + 
        "    iservice.tenant.topicsLoaded = false;\r\n" + 
        "    $scope.Loading = iservice.AdminList($http, 'ListAll', ['topics'], function (data) {\r\n" + 
        "      $scope.Loading = function () { return false; };\r\n" + 
        "    });\r\n" + 
        "    iservice.StockResponsesGet($http, config.segmentID, function (data) {\r\n" + 
        "      $scope.stockSections = [\r\n" + 
        "        { name: 'Segment Responses', responses: data[0].responses }, \r\n" + 
        "        { name: 'Agent Responses', responses: data[1].responses } ];\r\n" + 
        "    });\r\n" + 
        "  }\r\n" + 
        "  LoadTopics();\r\n" + 
        "  postDoneCallback = function(data) {\r\n" + 
        "    $scope.$apply(function() {\r\n" + 
        "      if (data && data.errors && data.errors.length) {\r\n" + 
        "        iservice.errors = data.errors;\r\n" + 
        "      }\r\n" + 
        "      else {\r\n" + 
        "        $scope.searchSave = $scope.search;\r\n" + 
        "        form1.reset();\r\n" + 
        "        $scope.details = { expectingResponse: !config.expectingResponse };\r\n" + 
        "        $scope.uploads = [];\r\n" + 
        "        $scope.search = {};\r\n" + 
        "        $timeout(function () { \r\n" + 
        "          $scope.search = $scope.searchSave; \r\n" + 
        "          $scope.details.expectingResponse = config.expectingResponse;\r\n" + 
        "        }, 0);\r\n" + 
        "        $scope.result = data;\r\n" + 
        "      }\r\n" + 
        "    });\r\n" + 
        "  }\r\n" + 
        "  $scope.$watch('details.topicID', function(newValue, oldValue) {\r\n" + 
        "    $scope.Running = iservice.CustInfoStartAgentEmail($http, $scope.details.topicID, function (data) {\r\n" + 
        "      iservice.SanitizePropertyGroups(data.properties);\r\n" + 
        "      $scope.properties = data.properties;\r\n" + 
        "      iservice.SanitizePropertyGroups(data.caseProperties);\r\n" + 
        "      $scope.caseProperties = data.caseProperties;\r\n" + 
        "    });\r\n" + 
        "  });\r\n" + 
        "  $scope.SendEmail = function () {\r\n" + 
        "    $scope.result = null;\r\n" + 
        "    form1['bodyHtml'].value = $scope.details.bodyHtml;\r\n" + 
        "    var details = { \r\n" + 
        "      expectingResponse: $scope.details.expectingResponse,\r\n" + 
        "      mailboxID: config.mailboxMap[$scope.details.topicID],\r\n" + 
        "      topicID: $scope.details.topicID,\r\n" + 
        "      properties: iservice.CollectProperties($scope.properties),\r\n" + 
        "      caseProperties: iservice.CollectProperties($scope.caseProperties)\r\n" + 
        "    };\r\n" + 
        "    var detailsJson = angular.toJson(details);\r\n" + 
        "    form1['fullDetails'].value = detailsJson;\r\n" + 
        "  }\r\n" + 
        "  $scope.Login = function() { \r\n" + 
        "    $scope.LoginRunning = iservice.Login($http, $('#LoginName').val(), $('#LoginPassword').val(), function (data) {\r\n" + 
        "      iservice.ProcessLogin(data.loggedIn);\r\n" + 
        "      LoadTopics();\r\n" + 
        "    }); \r\n" + 
        "  }\r\n" + 
        "  $scope.PasteList = function (list) {\r\n" + 
        "    var element = $('#cc'); \r\n" + 
        "    element.focus(); \r\n" + 
        "    if ($scope.selectionCC != null) restoreSelection($scope.selectionCC); \r\n" + 
        "    insertIntoTextarea(element[0], list.cc); \r\n" + 
        "  }\r\n" + 
        "  $scope.ReadyPasteCC = function () {\r\n" + 
        "    $scope.selectionCC = saveSelection();\r\n" + 
        "  }\r\n" + 
        "  $scope.PasteStockText = function (stock) { \r\n" + 
        "    CKEDITOR.instances['body'].insertHtml(stock.bodyHtml);\r\n" + 
        "  }\r\n" + 
        "  $scope.PasteVariable = function (variable) { \r\n" + 
        "    CKEDITOR.instances['body'].insertHtml(variable.text, 'text');\r\n" + 
        "  }\r\n" + 
        "  $scope.AddFile = function () {\r\n" + 
        "    $scope.uploads.push({});\r\n" + 
        "  }\r\n" + 
        "}])\r\n" +
        ".controller('ControllerAdmin', ['$scope', '$http', function ($scope, $http) {\r\n" +
        "  $scope.iservice = iservice;\r\n" +
        "  $scope.rootPath = rootPath;\r\n" +
        "  $scope.Loading = iservice.AdminList($http, 'ListAll', ['topics', 'segments', 'mailboxes'], function (data) {\r\n" +
        "    $scope.Loading = function () { return false; };\r\n" +
        "  });\r\n" +
        "  $scope.config = config;\r\n" + 
        "  $scope.DeleteList = function (list) {\r\n" + 
        "    for (var i = 0; i < config.mailingLists.length; i++) {\r\n" + 
        "      if (config.mailingLists[i] === list) {\r\n" + 
        "        config.mailingLists.splice(i, 1);\r\n" + 
        "      }\r\n" + 
        "    }\r\n" + 
        "  }\r\n" + 
        "  $scope.DeleteMailbox = function (topic) {\r\n" + 
        "    delete config.mailboxMap[topic.id];\r\n" + 
        "  }\r\n" + 
        "  $scope.AddList = function () {\r\n" + 
        "    config.mailingLists.push({});\r\n" + 
        "  }\r\n" +
        "  $scope.Save = function () {\r\n" +
        "    $scope.Saving = iservice.AdminFormDetails($http, '$value -formid$', function (form) { \r\n" +
        "      if ((form.errors && form.errors.length > 0) || !form.id || form.id == '') { \r\n" +
        "        return; \r\n" +
        "      } \r\n" + 
        "      var startPos = form.body.indexOf('/*--- above is generated by admin mode --- */');\r\n"  +
        "      var endBody = form.body.substring(startPos);\r\n" +
        "      form.body = \"\\x24if -fieldregex'form'='^js$'$\\x24header -filetype(js)$\\r\\nvar config = \" + \r\n" +
        "        angular.toJson(config).replace('$', '\\x24') + ';\\r\\n' + endBody;\r\n" +
        "      if (!form.actions || form.actions.length < 1) {\r\n" +
        "        form.actions = \r\n" +
        "        [ { checkInputID:'form',\r\n" +
        "            checkValue:'^submit$',\r\n" +
        "            submitAction:\r\n" +
        "            { steps: \r\n" +
        "              [ { contactFindCreate: { emailSearch:\"\\x24form -id'email'\x24\", ignoreBlankFields:false, resultName:'contactID' }},\r\n" +
        "                { agentEmail: { fullDetails: \"\\x24form -id'fullDetails'\x24\", addSubjectRefNum:true, contactID:\"\\x24result -id'contactID'\x24\", emailAddress:\"\\x24form -id'email'\x24\", cc:\"\\x24form -id'cc'\x24\", bcc:\"\\x24form -id'bcc'\x24\", subject:\"\\x24form -id'subject'\x24\", bodyHtml:\"\\x24form -id'bodyHtml' -ishtml\x24\", resultName:'interactionID'}}\r\n" +
        "            ] }\r\n" +
        "        } ];\r\n" +
        "      }\r\n" +
        "      $scope.actions = form.actions;\r\n" +
        "      $scope.Saving = iservice.AdminFormModify($http, '$value -formid$', form, function (form) {\r\n" +
        "        if (form.errors && form.errors.length > 0) return;\r\n" +
        "      });\r\n" +
        "    });\r\n" +
        "  }\r\n" +
        "}]);\r\n" +
        "$endif$$if -fieldregex'form'='^$'$\r\n" +
        "<!DOCTYPE html>\r\n" +
        "<html ng-app=\"isv\">\r\n" +
        "<head>\r\n" +
        "<title>Agent Email Form</title>\r\n" +
        "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" />\r\n" +
        "<meta http-equiv=\"Content-Security-Policy\" content=\"script-src 'self' https://ajax.googleapis.com https://cdn.ckeditor.com https://cdnjs.cloudflare.com 'unsafe-inline' 'unsafe-eval'\">\r\n" +
        "<link rel=\"stylesheet\" href=\"$value -rootpath$css/common.css\" />\r\n" +
        "<link rel=\"stylesheet\" href=\"$value -rootpath$f/$value -formid$?form=css\" />\r\n" +
        "<link rel=\"stylesheet\" type=\"text/css\" href=\"https://ajax.googleapis.com/ajax/libs/jqueryui/1.8.15/themes/redmond/jquery-ui.css\" />\r\n" +
        "<script>\r\n" +
        "  var rootPath = '$value -rootpath$';\r\n" +
        "  var postDoneCallback = null;\r\n" +
        "  function postDone(data) { if (postDoneCallback) postDoneCallback(data); }\r\n" +
        "</script>\r\n" +
        "</head>\r\n" +
        "<body class=\"agent-email\" ng-controller=\"ControllerBody\">\r\n" +
        "  <h1><img class=\"logo\" src=\"data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAAAtJREFUGFdjYAACAAAFAAGq1chRAAAAAElFTkSuQmCC\">Agent Email Form</h1>\r\n" +
        "  <form name=\"form2\" ng-cloak ng-show=\"!iservice.loggedIn.isLoggedIn\">\r\n" +
        "    <div class=\"login\">\r\n" +
        "      <strong>You must log into iService to view or submit this form.</strong><br><br>\r\n" +
        "      Please enter your login details for iService below:<br><br>\r\n" +
        "      Login Name: <br><input id=\"LoginName\" name=\"LoginName\" type=\"text\" value=\"\" class=\"text\" /><br>\r\n" +
        "      Password: <br><input id=\"LoginPassword\" name=\"LoginPassword\" type=\"password\" value=\"\" class=\"text\" /><br><br>\r\n" +
        "      <button name=\"login\" ng-click=\"Login()\">Login</button>\r\n" +
        "      <div ng-cloak ng-repeat=\"error in iservice.errors\" class=\"error-messages\"><error-display error=\"error\"></error-display></div>\r\n" +
        "    </div>\r\n" +
        "  </form>\r\n" +
        "  <form ng-cloak name=\"form1\" method=\"POST\" action=\"$value -rootpath$f/$value -formid$?form=submit\" target=\"postframe\" enctype=\"multipart/form-data\" ng-show=\"iservice.loggedIn.isLoggedIn\">\r\n" +
        "    <h4 class=\"admin-link\" ng-show=\"iservice.HaveRight('Tab.Admin.Forms')\"><a href=\"$value -rootpath$f/$value -formid$?form=admin\">Manage Form</a></h4>\r\n" +
        "    <div class=\"header-line\"><div class=\"label\">To:</div>\r\n" +
        "      <input class=\"to\" type=\"text\" name=\"email\" ng-model=\"details.email\">\r\n" +
        "      Topic: <select class=\"topic\" ng-model=\"details.topicID\" name=\"topicID\" ng-options=\"topic.id as topic.option for topic in iservice.tenant.segments.map[segmentID].topics.list\"></select>\r\n" +
        "    </div>\r\n" +
        "    <div class=\"header-line\"><div class=\"label\">CC:</div>\r\n" +
        "      <textarea id=\"cc\" name=\"cc\" type=\"text\" class=\"cc wide\" ng-model=\"details.cc\" paste-target=\"ReadyPasteCC()\" spellcheck=\"false\" autocorrect=\"off\"></textarea>\r\n" +
        "      <div class=\"mailing-lists-arrow\"></div>\r\n" +
        "      <div class=\"mailing-lists\">\r\n" +
        "        <input ng-attr-id=\"{{idPrefix}}listSearch\" class=\"list-filter\" type=\"text\" value=\"\" ng-model=\"search.listSearch\" placeholder=\"List Search\"/><br>\r\n" +
        "        <div ng-cloak class=\"nglink\" ng-repeat=\"list in config.mailingLists | filter: search.listSearch\" ng-click=\"PasteList(list)\">{{list.name}}</div>\r\n" +
        "      </div>\r\n" +
        "    </div>\r\n" +
        "    <div class=\"header-line\"><div class=\"label\">Subject:</div>\r\n" +
        "      <input class=\"subject wide\" type=\"text\" name=\"subject\" ng-model=\"details.subject\">\r\n" +
        "    </div>\r\n" +
        "    <div class=\"header-line\"><div class=\"label\">Body:</div>\r\n" +
        "      <div class=\"variable-picker\" ng-include=\"'stockresponse-picker.html'\"></div>\r\n" +
        "      <div class=\"body\"><textarea id=\"body\" ckeditor ng-model=\"details.bodyHtml\"></textarea></div>\r\n" +
        "      <textarea style=\"display: none;\" name=\"bodyHtml\"></textarea>\r\n" +
        "    </div>\r\n" +
        "    <div class=\"header-line\">\r\n" +
        "      <div iservice-id-prefix=\"'Case'\">\r\n" +
        "        <div class=\"interaction-property-list\" ng-repeat=\"group in caseProperties\" iservice-id-prefix=\"'Group'\">\r\n" +
        "          <div class=\"interaction-property\" ng-class=\"InteractionPropertyClass(property)\" ng-repeat=\"property in group.properties\" ng-controller=\"ControllerPropertyProperty\" ng-include=\"PropertyUrl(property)\"></div>\r\n" +
        "        </div>\r\n" +
        "      </div>\r\n" +
        "      <div class=\"interaction-property-list\" ng-repeat=\"group in properties\" iservice-id-prefix=\"'Group'\">\r\n" +
        "        <div class=\"interaction-property\" ng-class=\"InteractionPropertyClass(property)\" ng-repeat=\"property in group.properties\" ng-controller=\"ControllerPropertyProperty\" ng-include=\"PropertyUrl(property)\"></div>\r\n" +
        "      </div>\r\n" +
        "    </div>\r\n" +
        "    <div class=\"header-line\"><div class=\"label\">Files:</div>\r\n" +
        "      <div ng-repeat=\"file in uploads\" iservice-id-prefix=\"'Upload'\"><input ng-attr-id=\"{{idPrefix}}File\" name=\"{{idPrefix}}File\" type=\"file\" value=\"\"></div>\r\n" +
        "      <div class=\"attachments\"><span class=\"nglink\" ng-click=\"AddFile()\">Attach a file</span> -- Maximum 10 MB upload at one time.</div>\r\n" +
        "    </div>\r\n" +
        "    <div class=\"header-line\">\r\n" +
        "      <label><input type=\"checkbox\" ng-model=\"details.expectingResponse\">Expect Customer Reply</label>\r\n" +
        "    </div>\r\n" +
        "    <input type=\"hidden\" name=\"fullDetails\" value=\"\">\r\n" +
        "    <input type=\"hidden\" name=\"_dragdropfiles\" value=\"\">\r\n" +
        "    <button type=\"submit\" class=\"send-button\" ng-click=\"SendEmail()\">Send</button>\r\n" +
        "    <div ng-cloak ng-repeat=\"error in iservice.errors\" class=\"error-messages\"><error-display error=\"error\"></error-display></div>\r\n" +
        "    <div ng-cloak ng-repeat=\"message in iservice.success\" class=\"success-messages\">{{ message }}</div>\r\n" +
        "    <div ng-cloak ng-show=\"result.contactID\" class=\"success-messages\">Sent to contact ID: <a target=\"_blank\" ng-href=\"{{rootPath}}customer-info#/contact/{{result.contactID}}/history\">{{result.contactID}}</a></div>\r\n" +
        "    <div ng-cloak ng-show=\"result.interactionID\" class=\"success-messages\">Interaction Ref#: <a target=\"_blank\" ng-href=\"{{rootPath}}messagequeue#/search?w1=entire&f1=ID&t1={{result.interactionID}}\">{{result.interactionID}}</a></div>\r\n" +
        "  </form>\r\n" +
        "  <iframe name=\"postframe\" style=\"display: none;\"></iframe>\r\n" +
        "  $include -placeholder'common-footer' -indent'  '$\r\n" +
        "  $include -placeholder'interaction-properties' -indent'  '$\r\n" +
        "  $include -placeholder'stockresponse-picker' -indent'  '$\r\n" +
        "\r\n" +
        "  <script src=\"$value -rootpath$js/jstz.min.js\"></script>\r\n" +
        "\r\n" +
        "  <script src=\"https://ajax.googleapis.com/ajax/libs/jquery/1.12.4/jquery.min.js\"></script>\r\n" +
        "  <script src=\"https://ajax.googleapis.com/ajax/libs/jqueryui/1.12.1/jquery-ui.min.js\"></script>\r\n" +
        "  <script src=\"$value -rootpath$ckeditor-4.9.2/ckeditor.js\"></script>\r\n" +
        "  <script src=\"https://ajax.googleapis.com/ajax/libs/angularjs/1.5.11/angular.min.js\"></script>\r\n" +
        "  <script src=\"https://ajax.googleapis.com/ajax/libs/angularjs/1.5.11/angular-sanitize.min.js\"></script>\r\n" +
        "  <script src=\"https://ajax.googleapis.com/ajax/libs/angularjs/1.5.11/angular-route.min.js\"></script>\r\n" +
        "  <script src=\"https://cdnjs.cloudflare.com/ajax/libs/moment.js/2.11.2/moment.min.js\"></script>\r\n" +
        "  <script src=\"https://cdnjs.cloudflare.com/ajax/libs/angular-moment/1.0.0-beta.3/angular-moment.min.js\"></script>\r\n" +
        "  <script src=\"https://cdnjs.cloudflare.com/ajax/libs/angular-ui-select/0.20.0/select.min.js\"></script>\r\n" +
        "  <script src=\"https://cdnjs.cloudflare.com/ajax/libs/push.js/0.0.11/push.min.js\"></script>\r\n" +
        "  <script src=\"$value -rootpath$js/angular-ui-date.js\"></script>\r\n" +
        "  <script src=\"$value -rootpath$js/iService.util.js?v=$value -version -urlencode$\"></script>\r\n" +
        "  <script src=\"$value -rootpath$js/iService.ng.js?v=$value -version -urlencode$\"></script>\r\n" +
        "  <script src=\"$value -rootpath$js/iService.directive.js?v=$value -version -urlencode$\"></script>\r\n" +
        "\r\n" +
        "\r\n" +
        "\r\n" +
        "  <script src=\"$value -rootpath$f/$value -formid$?form=js\"></script>\r\n" +
        "</body>\r\n" +
        "</html>\r\n" +
        "$endif$$if -fieldregex'form'='^css$'$$header -filetype(css)$\r\n" +
        "* { box-sizing: border-box; -moz-box-sizing: border-box; -webkit-box-sizing: border-box; }\r\n" +
        "body { border: 0px; margin: 0px; " +
        " font-family: Arial, Helvetica, sans-serif;" +
        " font-size: 14px; height: 100%; }\r\n" +
        "div { border: 0px; border-collapse: collapse; margin: 0px; padding: 0px; }\r\n" +
        "form { border: 0px; margin: 0px; }\r\n" +
        "table { border-collapse: collapse; border-spacing: 0px; }\r\n" +
        "td { padding: 0px; vertical-align: top; }\r\n" +
        "th { font-weight: normal; text-align: left; }\r\n" +
        "a { outline: none; }\r\n" +
        "a:link { color: #4B60D1; text-decoration: none; }\r\n" +
        "a:visited { color: #6699CC; text-decoration: none; }\r\n" +
        "a:hover { color: #FF6600; }\r\n" +
        "[ng\\:cloak], [ng-cloak], [data-ng-cloak], [x-ng-cloak], .ng-cloak, .x-ng-cloak { display: none !important; }\r\n" +
        ".nglink { cursor: pointer; color: #6868E1; }\r\n" +
        "body.agent-email { padding: 5px; }\r\n" +
        ".admin-link { }\r\n" +
        ".header-line { position: relative; padding-left: 50px; margin-top: 5px; width: 900px; }\r\n" +
        ".header-line div.label { position: absolute; left: 0px; top: 4px; width: 50px; font-size: 12px; }\r\n" +
        ".wide { width: 800px; }\r\n" +
        ".to { width: 400px; }\r\n" +
        ".cc { height: 55px; font-family: sans-serif; }\r\n" +
        ".topic { width: 350px; }\r\n" +
        ".body { width: 800px; }\r\n" +
        ".body textarea { height: 350px; }\r\n" +
        "div.login { width: 400px; border: 1px solid gray; font-family: Arial,Helvetica,sans-serif; font-size: 14px; padding: 5px; }\r\n" +
        "div.login input, div.login button { width: 90%; }\r\n" +
        "div.login input { color: #0000CC; font-family:\"Courier New\", Courier, monospace; } \r\n" +
        "body.agent-email .mailing-lists { position: absolute; top: -25px; left: 860px; width: 350px;" +
        " height: 102px; overflow: auto; border: 1px solid #cacaca; background-color: #fafbe7; padding: 5px;}\r\n" +
        "body.agent-email .mailing-lists-arrow { position: absolute; left: 850px; top: 20px; width: 10px; height: 10px; border: 5px solid #fff; border-right-color: #cacaca; }\r\n" +
        "body.agent-email .mailing-lists input { width: 320px; }\r\n" +
        "body.agent-email .mailing-lists div { display: inline-block; margin-right: 2px; margin-top: 1px; padding: 1px; border: 1px solid #999; background-color: #fff; }\r\n" +
        "div.attachments { padding-top: 4px; }\r\n" +
        "button.send-button { margin-top: 10px; }     \r\n" +
        "h1 img { margin-right: 20px; }\r\n" +
        ".variable-picker { position: absolute; top: 0px; left: 860px; width: 350px; height: 400px; }\r\n" +
        ".stock-picker { position: relative; height: 330px; margin-top: 30px; border: 1px solid #cacaca; background-color: #fafbe7; }\r\n" +
        ".stock-picker div.vars { border: none; height: 327px; }\r\n" +
        ".stock-picker div.scrollable { overflow: auto; width: 248px; height: 378px; padding: 5px; }\r\n" +
        ".stock-picker div.tabs { position: absolute; top: -30px; left:-1px; width: 350px; }\r\n" +
        ".stock-picker div.tabs div.tab { display: inline-block; height: 30px; margin-right: 5px; border: 1px solid #cacaca; background-color: #fff; padding: 5px; }\r\n" +
        ".stock-picker div.tabs div.tab-active { background-color: #fafbe7; border-bottom: 1px solid #fafbe7; }\r\n" +
        ".stock-picker .response-filter { margin-bottom: 5px; width: 220px; }\r\n" +
        ".stock-picker table { width: 100%; table-layout: fixed; }\r\n" +
        ".stock-picker table td { white-space: nowrap; overflow: hidden; text-overflow: ellipsis; }\r\n" +
        "#copyright { margin-top: 15px; }\r\n" +
        ".success-messages a { text-decoration: underline; }\r\n" +
        ".error-messages {" +
        " display: block;" +
        " font-weight: bold;" +
        " color: red;" +
        " background-color: #ffff66;" +
        " }\r\n" +
        ".success-messages {" +
        " display: block;" +
        " font-weight: bold;" +
        " color: #ffff66;" +
        " background-color: #00aa00;" +
        " }\r\n" +
        ".success-messages a:link," +
        " .success-messages a:visited {" +
        " color: #ffff66;" +
        " }\r\n" +
        "#copyright { text-align: center; position: relative; }\r\n" +
        "#copyright .version-number {" +
        " font-size: 11px;" +
        " line-height: 16px;" +
        " font-weight: bold;" +
        " color: #888888;" +
        " font-family: Verdana, Geneva, Arial, sans-serif;" +
        " text-decoration: none;" +
        " }\r\n" +
        "#copyright .spam-policy { position: absolute; bottom: 0px; right: 15px; }\r\n" +
        "body.admin { padding: 5px; background-color: #f0f0f8; }\r\n" +
        "body.admin .mailbox-map, body.admin .mailing-lists { border: 1px solid #000; padding: 5px; margin: 5px; background-color: #f8f8f8; }\r\n"+
        "body.admin .mailing-lists table { margin-bottom: 5px; }\r\n" +
        ".button-delete { vertical-align: bottom; margin-bottom: 1px; cursor: pointer; border: none; background-color: transparent; width: 18px; height: 18px; background-repeat: no-repeat; background-image: url(data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAABIAAAASCAYAAABWzo5XAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAZdEVYdFNvZnR3YXJlAHBhaW50Lm5ldCA0LjAuMTCtCgrAAAABRklEQVQ4T5VU243CMBBMC1cDHfB1f8cHQRcjIoFEeqAViqADOjgJcaID8sn3teHbmXgTx48AkSyCvTu7M7NxUWSee7ma28XiYMvyyCXvD7P+ysVH+3a53FljbrauLVdVdWv43yJmEpCVQwAF8n8RY8wpCdaDpBJfBQP3EY13wHyaokEbAdX1mfsKasyfxGBvrJvskyLdaZrhsAtscfa7//xgATlHHPbsZvMzAkMuuqLFvjvqkGuZLkoMQCgBOgu7EpMKipzSBJUcADsBYNy5jsY5D4QuUck97DxngmiXp+bT8WmmqGGmyDtsWZ0AJTeg1+9qRorb7SUSWyWggKHgUqX/VJyTmOZIaMmDu1SAQqacezaYyPEM6cBQLQSbAkKs0Ex/bwr2DBDnMpjTNwBsVs1S1wjOQjpTiNQNw9qJftLLrRc2SP4HUCtNi2cTSsgAAAAASUVORK5CYII=); }\r\n" +
        ".button-add { cursor: pointer; border: none; background-color: transparent; width: 18px; height: 18px; background-repeat: no-repeat; background-image: url(data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAABIAAAASCAYAAABWzo5XAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAZdEVYdFNvZnR3YXJlAHBhaW50Lm5ldCA0LjAuMTCtCgrAAAABNElEQVQ4T6VUO24CMRB1lYaOnp4bcID0XCEXoOMAm90Imkg5hK0IsR0HSAFCdop0W25JnSoHIPOGNWvjD5AgjZD8mXm/tRCR31LuJpU0i1LpD/r/pvqplP4slXlbqN1j7I63VtR6WEqzrpQ55qqUelO8f42jDbHB0680cfcDdPP56+AEP48ktu8hA9RoEzQnrbiUaRODGqbIwqaQEFWrQ3IY3V2q/VTAiRyloqgf0Ayupc5hSHjgRKcrfbCNGJG757NoRSAy6YHLtiw1d63TrI8IDQga0eTZtcDhjEeTG4XcWySaC8HrNIKWdj1wUOrDHWIn7T+y2Ejnf+1/VvqJ5Uhae0sgiZalL15W29FfPg/cQaA9c7IUE8k/U7q0mV+ATIId1M1N7xImde9S0z9spoU7KRS/IlvG75Hfo7sAAAAASUVORK5CYII=); }\r\n" +
        ".interaction-property-list div.interaction-property { width: 285px; position: relative; }\r\n" +
        ".interaction-property-list div.interaction-property-can-add { padding-right: 20px; }\r\n" +
        ".interaction-property-list div.interaction-property-can-add .property-value { display: inline-block; width: calc(100% - 25px); }\r\n" +
        ".interaction-property-list div.interaction-property input.text-no-desc { width: 100%; }\r\n" +
        ".interaction-property-list div.interaction-property input.text-with-desc { width: 153px; margin-left: 100px; }\r\n" +
        ".interaction-property-list div.interaction-property input.date-no-desc { width: 153px; }\r\n" +
        ".interaction-property-list div.interaction-property input.date-with-desc { width: 153px; margin-left: 100px; }\r\n" +
        ".interaction-property-list div.interaction-property select.choice-no-desc { width: 100%; }\r\n" +
        ".interaction-property-list div.interaction-property select.choice-with-desc { width: 153px; margin-left: 100px; }\r\n" +
        ".interaction-property-list div.interaction-property textarea.textarea-no-desc { width: 100%; height: 55px; }\r\n" +
        ".interaction-property-list div.interaction-property textarea.textarea-with-desc { width: 153px; height: 55px; margin-left: 100px; }\r\n" +
        ".interaction-property-list div.interaction-property select.desc-choice { width: 95px; position: absolute; top: 0px; left: 0px; }\r\n" +
        ".interaction-property-list div.interaction-property input.desc-text { width: 95px; position: absolute; top: 0px; left: 0px; }\r\n" +
        ".interaction-property-list div.interaction-property div.value-add { position: absolute; right: 0px; bottom: 0px; }\r\n" +
        ".interaction-property-list div.interaction-property div.property-value { position: relative; }\r\n" +
        "$endif$$if -fieldregex'form'='^submit$'$\r\n" +
        "$header -allowframesame$\r\n" +
        "<!DOCTYPE html>\r\n" +
        "<html><head>\r\n" +
        "<script>\r\n" +
        "var data = {\r\n" +
        "  errors: $errormessage -Pjs$,\r\n" +
        "  errorDetails: $errormessage -details -Pjs$,\r\n" +
        "  interactionID: \"$result -id'interactionID'$\",\r\n" +
        "  contactID: \"$result -id'contactID'$\"\r\n" +
        "};\r\n" +
        "</script>\r\n" +
        "</head>\r\n" +
        "<body onload=\"parent.postDone(data)\"></body>\r\n" +
        "</html>\r\n" +
        "$endif$$if -fieldregex'form'='^properties$'$\r\n" +
        "$header -filetype(json)$\r\n" +
        "{ \"properties\": " +
        "$value -interaction(answerproperties) -Pid'interactionID'$\r\n" +
        "}$endif$" +
        "$if -fieldregex'form'='^admin$'$\r\n" +
        "<!DOCTYPE html>\r\n" +
        "<html ng-app=\"isv\">\r\n" +
        "<head>\r\n" +
        "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" />\r\n" +
        "<meta http-equiv=\"Content-Security-Policy\" content=\"script-src 'self' https://ajax.googleapis.com https://cdn.ckeditor.com https://cdnjs.cloudflare.com 'unsafe-inline' 'unsafe-eval'\">\r\n" +
        "<link rel=\"stylesheet\" href=\"$value -rootpath$f/$value -formid$?form=css\" />\r\n" +
        "<script>\r\n" +
        "  var rootPath = '$value -rootpath$';\r\n" +
        "</script>\r\n" +
        "</head>\r\n" +
        "<body class=\"admin\" ng-controller=\"ControllerAdmin\">\r\n" +
        "  <h1><img class=\"logo\" src=\"data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAAAtJREFUGFdjYAACAAAFAAGq1chRAAAAAElFTkSuQmCC\">Agent Email Form</h1>\r\n" +
        "  <h4 class=\"admin-link\"><a href=\"$value -rootpath$f/$value -formid$\">Agent Email</a></h4>\r\n" +
        "  Target Segment: <select ng-model=\"config.segmentID\" ng-options=\"segment.id as segment.option for segment in iservice.tenant.segments.list | filter:{ standard: true }\"></select><br>\r\n" +
        "  <label><input type=\"checkbox\" ng-model=\"config.expectingResponse\">Expect Customer Reply (Default)</label><br>\r\n" +
        "  <div class=\"mailbox-map\">\r\n" +
        "    <h4>Mailbox Defaults</h4>\r\n" +
        "    <table>\r\n" +
        "      <tr><th>Topic</th><th>Mailbox</th></tr>\r\n" +
        "      <tr ng-repeat=\"topic in iservice.tenant.segments.map[config.segmentID].topics.list\">\r\n" +
        "        <td>{{ topic.name }}</td>\r\n" +
        "        <td><select ng-model=\"config.mailboxMap[topic.id]\" ng-options=\"mailbox.id as mailbox.name for mailbox in iservice.tenant.segments.map[config.segmentID].mailboxes.list\"></select><button ng-click=\"DeleteMailbox(topic)\">X</button></td>\r\n" +
        "      </tr>\r\n" +
        "    </table>\r\n" +
        "  </div>\r\n" +
        "  <div class=\"mailing-lists\">\r\n" +
        "    <h4>Mailing Lists</h4>\r\n" +
        "    <table>\r\n" +
        "      <tr><th>Name</th><th>CC string</th></tr>\r\n" +
        "      <tr ng-repeat=\"list in config.mailingLists\">\r\n" +
        "        <td><input type=\"text\" ng-model=\"list.name\" value=\"\"></td>\r\n" +
        "        <td>\r\n" +
        "          <input type=\"text\" ng-model=\"list.cc\" value=\"\">\r\n" +
        "          <button ng-click=\"DeleteList(list)\">X</button>\r\n" +
        "        </td>\r\n" +
        "      </tr>\r\n" +
        "    </table>\r\n" +
        "    <button ng-click=\"AddList()\">Add</button>\r\n" +
        "  </div>\r\n" +
        "  <button ng-click=\"Save()\">Save</button>\r\n" +
        "  <div ng-cloak ng-repeat=\"error in iservice.errors\" class=\"error-messages\"><error-display error=\"error\"></error-display></div>\r\n" +
        "  <div ng-cloak ng-repeat=\"message in iservice.success\" class=\"success-messages\">{{ message }}</div>\r\n" +
        "  $include -placeholder'common-footer' -indent'  '$\r\n" +
        "  <script src=\"$value -rootpath$js/jstz.min.js\"></script>\r\n" +
        "  <script src=\"https://ajax.googleapis.com/ajax/libs/jquery/1.11.1/jquery.min.js\"></script>\r\n" +
        "  <script src=\"https://ajax.googleapis.com/ajax/libs/jqueryui/1.12.0/jquery-ui.min.js\"></script>\r\n" +
        "  <script src=\"https://ajax.googleapis.com/ajax/libs/angularjs/1.5.11/angular.min.js\"></script>\r\n" +
        "  <script src=\"$value -rootpath$js/angular-ui-date.js\"></script>\r\n" +
        "  <script src=\"$value -rootpath$js/iService.util.js?v=$value -version -urlencode$\"></script>\r\n" +
        "  <script src=\"$value -rootpath$js/iService.ng.js?v=$value -version -urlencode$\"></script>\r\n" +
        "  <script src=\"$value -rootpath$js/iService.directive.js?v=$value -version -urlencode$\"></script>\r\n" +
        "  <script src=\"$value -rootpath$f/$value -formid$?form=js\"></script>\r\n" +
        "</body>\r\n" +
        "</html>\r\n" +
        "$endif$",
        null);
    }
  }
}
