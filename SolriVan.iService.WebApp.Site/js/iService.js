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

// full postback of the page to the object; the click that called it (an image button's hidden
// submit input, clicked by Enter too) would otherwise post a second time, as a partial postback
o2o.postbackToObj = function (ownerID, eventName) {
	var form = o2o.form();
	o2o.setEvent(ownerID, eventName);
	if (form['__EVENTTARGET'])
		form['__EVENTTARGET'].value = '';
	if (window.event)
		window.event.preventDefault();
	form.submit();
};

// full postback to another URL (the browser has already decoded the HTML-encoded url)
o2o.postbackToObjUrl = function (ownerID, eventName, url) {
	var form = o2o.form();
	form.action = url;
	o2o.postbackToObj(ownerID, eventName);
};

// "ajax" postback of one panel: posted as a full postback. On Mono a partial postback loses or
// breaks the output of a page-object panel updated inside another panel that is not (every
// page-object panel is a Conditional UpdatePanel nested in UpdatePanel1 and in its parent
// panel's UpdatePanel), so the whole page is posted and redrawn; the server runs the same event.
o2o.ajaxToObj = function (panelID, ownerID, eventName) {
	o2o.postbackToObj(ownerID, eventName);
};

// the signed-in bar's empty logout cell (008 Login.cs) gets its control, posting Login's Logout event
o2o.showLogout = function () {
	var cells = document.querySelectorAll('td.logout-button');
	for (var i = 0; i < cells.length; i++)
		cells[i].innerHTML = '<a href="javascript:o2o.postbackToObj(\'Login\', \'Logout\');">Logout</a>';
};
document.addEventListener('DOMContentLoaded', o2o.showLogout);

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
