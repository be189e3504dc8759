// iService page script: the postbacks the page objects (008) write into their HTML, and the
// "iservice" object that PageCommon's page script calls (iservice.ProcessLogin).
// A page-object event is two hidden fields read by PageCommon.Page_LoadComplete:
// __EVENTOBJECT__ (the object's ID) and __EVENTNAME__ (the callback name).
var o2o = window.o2o || { textData: {} };
var iservice = window.iservice || {};

o2o.form = function () {
	return document.forms['form1'] || document.forms[0];
};

o2o.setEvent = function (ownerID, eventName) {
	var form = o2o.form();
	form['__EVENTOBJECT__'].value = ownerID;
	form['__EVENTNAME__'].value = eventName;
	if (o2o.setTimeZone)
		o2o.setTimeZone();
};

// full postback of the page to the object
o2o.postbackToObj = function (ownerID, eventName) {
	var form = o2o.form();
	o2o.setEvent(ownerID, eventName);
	if (form['__EVENTTARGET'])
		form['__EVENTTARGET'].value = '';
	form.submit();
};

// full postback to another URL (the browser has already decoded the HTML-encoded url)
o2o.postbackToObjUrl = function (ownerID, eventName, url) {
	var form = o2o.form();
	form.action = url;
	o2o.postbackToObj(ownerID, eventName);
};

// partial postback: the ScriptManager posts the form and redraws the page's UpdatePanel1, which
// holds every panel, panelID among them. (Mono's UpdatePanel drops the output of a nested panel
// whose parent panel is not redrawn, and every page-object panel is nested.) Without the AJAX
// client library it falls back to a full postback.
o2o.ajaxToObj = function (panelID, ownerID, eventName) {
	if (typeof __doPostBack == 'function' && window.Sys && Sys.WebForms && Sys.WebForms.PageRequestManager) {
		o2o.setEvent(ownerID, eventName);
		__doPostBack(o2o.element('UpdatePanel1') ? 'UpdatePanel1' : panelID, '');
	}
	else
		o2o.postbackToObj(ownerID, eventName);
};

// after a partial postback the event fields are cleared so a later postback does not repeat it
o2o.clearEvent = function () {
	var form = o2o.form();
	if (form && form['__EVENTOBJECT__']) {
		form['__EVENTOBJECT__'].value = '';
		form['__EVENTNAME__'].value = '';
	}
};

o2o.hookPartialPostbacks = function () {
	if (window.Sys && Sys.WebForms && Sys.WebForms.PageRequestManager)
		Sys.WebForms.PageRequestManager.getInstance().add_endRequest(o2o.clearEvent);
};

if (window.addEventListener)
	window.addEventListener('load', o2o.hookPartialPostbacks);

// who is signed in (LoginLoggedInResult as JSON) and what they may do
iservice.loggedIn = { isLoggedIn: false, accessRights: [], chats: [] };
iservice.rights = {};
iservice.errors = [];
iservice.success = [];
iservice.tenant = iservice.tenant || {};

iservice.ProcessLogin = function (loggedIn) {
	iservice.loggedIn = loggedIn || { isLoggedIn: false, accessRights: [], chats: [] };
	iservice.rights = {};
	var rights = iservice.loggedIn.accessRights || [];
	for (var i = 0; i < rights.length; i++)
		iservice.rights[rights[i]] = true;
	if (iservice.loggedIn.tenantID)
		o2o.tenantID = iservice.loggedIn.tenantID;
};

iservice.HaveRight = function (right) {
	return iservice.rights[right] === true;
};
