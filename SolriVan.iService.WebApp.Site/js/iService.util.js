// iService page helpers called from the HTML the page objects (008) write: o2o.element, clickMenu,
// GotFocus/LoseFocus, feedbackShow/Restore, attachAdd, insertStockResponse(Text), the variable
// picker (variablePicker.*) and the browser's time-zone offset (__TZO__ field and "tzo" cookie).
// Plain DOM only; no library needed.
var o2o = window.o2o || { textData: {} };
var variablePicker = window.variablePicker || {};

o2o.element = function (id) {
	return document.getElementById(id);
};

o2o.hasClass = function (el, name) {
	return (' ' + el.className + ' ').indexOf(' ' + name + ' ') != -1;
};

o2o.setClass = function (el, name, on) {
	if (!el)
		return;
	var has = o2o.hasClass(el, name);
	if (on && !has)
		el.className = (el.className ? el.className + ' ' : '') + name;
	else if (!on && has)
		el.className = (' ' + el.className + ' ').replace(' ' + name + ' ', ' ').replace(/^\s+|\s+$/g, '');
};

// menu arrows open and close the "<menu>-menu-items" block
o2o.clickMenu = function (id) {
	var el = o2o.element(id);
	if (el)
		o2o.setClass(el, 'below-shown', !o2o.hasClass(el, 'below-shown'));
};

// text areas mark themselves while they have the focus
o2o.GotFocus = function (el) {
	o2o.setClass(el, 'focused', true);
};

o2o.LoseFocus = function (el) {
	o2o.setClass(el, 'focused', false);
};

// rating stars: feedbackShow('feedback3', span1..span5) lights the first 3, feedbackRestore
// puts back the stored rating the same way
o2o.feedbackShow = function (feedback) {
	var count = parseInt(String(feedback).replace(/^feedback/, ''), 10) || 0;
	for (var i = 1; i < arguments.length; i++) {
		var span = o2o.element(arguments[i]);
		if (!span)
			continue;
		var on = i <= count;
		var items = [span].concat(Array.prototype.slice.call(span.getElementsByTagName('img')));
		for (var j = 0; j < items.length; j++) {
			o2o.setClass(items[j], 'feedback-star-on', on);
			o2o.setClass(items[j], 'feedback-star-off', !on);
		}
	}
};

o2o.feedbackRestore = function () {
	o2o.feedbackShow.apply(null, arguments);
};

// file uploads: each click adds one file input "<ID>_Files_<n>" and raises the count in "<ID>_Num"
o2o.attachAdd = function (id) {
	var num = o2o.element(id + '_Num');
	var files = o2o.element(id + '_Files');
	if (!num || !files)
		return;
	var n = parseInt(num.value, 10) || 0;
	var div = document.createElement('div');
	var input = document.createElement('input');
	input.type = 'file';
	input.id = input.name = id + '_Files_' + n;
	div.appendChild(input);
	files.appendChild(div);
	num.value = n + 1;
	input.click();
};

// inserts text at the caret of a text area (or into its CKEditor instance)
o2o.insertText = function (destID, text) {
	if (window.CKEDITOR && CKEDITOR.instances && CKEDITOR.instances[destID]) {
		CKEDITOR.instances[destID].insertText(text);
		return;
	}
	var el = o2o.element(destID);
	if (!el)
		return;
	if (typeof el.selectionStart == 'number') {
		var start = el.selectionStart, end = el.selectionEnd;
		el.value = el.value.substring(0, start) + text + el.value.substring(end);
		el.selectionStart = el.selectionEnd = start + text.length;
	}
	else
		el.value += text;
	el.focus();
};

// stock responses: the variable for the chosen response, or the shown response text
o2o.insertStockResponse = function (dropdownID, destID) {
	var list = o2o.element(dropdownID);
	if (!list || list.selectedIndex < 0)
		return;
	var option = list.options[list.selectedIndex];
	var quote = function (s) { return String(s).replace(/'/g, "\\'"); };
	o2o.insertText(destID, "$stock -id'" + quote(option.value) + "' -name'" + quote(option.text) + "'$");
};

o2o.insertStockResponseText = function (sourceID, destID) {
	var source = o2o.element(sourceID);
	if (source)
		o2o.insertText(destID, source.value);
};

// variable picker
variablePicker.element = o2o.element;
variablePicker.insertText = o2o.insertText;

variablePicker.focusAfterInsert = function (destID) {
	var el = o2o.element(destID);
	if (el)
		el.focus();
};

variablePicker.pickerTabClick = function (pickerID, tabID, contentID, destID) {
	var parts = ['Vars', 'Stock', 'Form'];
	for (var i = 0; i < parts.length; i++) {
		var tab = o2o.element(pickerID + '_Tab' + parts[i]);
		var content = o2o.element(pickerID + '_' + parts[i]);
		var active = tab && tab.id == tabID;
		if (tab) {
			o2o.setClass(tab, 'active', active);
			o2o.setClass(tab, 'inactive', !active);
		}
		if (content)
			o2o.setClass(content, 'hidden', content.id != contentID);
	}
};

// browser UTC offset as "+hh:mm" / "-hh:mm" (PageCommon.SetupTimeZone)
o2o.timeZoneOffset = function () {
	var minutes = -new Date().getTimezoneOffset();
	var sign = minutes < 0 ? '-' : '+';
	minutes = Math.abs(minutes);
	var pad = function (n) { return (n < 10 ? '0' : '') + n; };
	return sign + pad(Math.floor(minutes / 60)) + ':' + pad(minutes % 60);
};

o2o.setTimeZone = function () {
	var tzo = o2o.timeZoneOffset();
	var field = o2o.element('__TZO__');
	if (field)
		field.value = tzo;
	document.cookie = 'tzo=' + tzo + '; path=/';
};

o2o.setTimeZone();
if (document.addEventListener)
	document.addEventListener('DOMContentLoaded', o2o.setTimeZone);
