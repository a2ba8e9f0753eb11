// The page's side of WebGuiService, bound by the window as webGuiService. CefSharp names its
// methods in camel case; a script function passed as an argument reaches .NET as the
// IJavascriptCallback, which is called once per message.
var orders = {};
var unselected = {};

function val(id) { return document.getElementById(id).value; }

function esc(text) {
    var d = document.createElement('div');
    d.textContent = text;
    return d.innerHTML;
}

function show(name, text) {
    var out = document.getElementById('out');
    out.textContent = name + ': ' + text + '\n' + out.textContent;
}

function parse(msg) {
    try { return JSON.parse(msg); } catch (e) { return null; }
}

// Calls a bound method with its arguments and a callback that shows every message it is sent and
// hands it on to onMessage.
function call(name, args, onMessage) {
    var callback = function (msg) {
        show(name, msg === undefined ? '(answered)' : msg);
        if (onMessage) onMessage(msg);
    };
    window.webGuiService[name].apply(window.webGuiService, args.concat([callback]))
        .catch(function (e) { show(name, 'failed: ' + e); });
}

// For the methods that take no callback.
function callNoAnswer(name, args) {
    window.webGuiService[name].apply(window.webGuiService, args)
        .then(function () { show(name, 'done'); }, function (e) { show(name, 'failed: ' + e); });
}

function fill(id) {
    return function (msg) {
        var r = parse(msg);
        if (r && r.Success) document.getElementById(id).value = JSON.stringify(r.Payload, null, 2);
    };
}

function render() {
    var rows = '';
    Object.keys(orders).forEach(function (id) {
        var o = orders[id];
        rows += '<tr><td><input type="checkbox"' + (unselected[id] ? '' : ' checked') + ' data-id="' + esc(id) +
            '" onchange="unselected[this.getAttribute(\'data-id\')] = !this.checked"></td><td>' + esc(id) +
            '</td><td>' + o.order_date + '</td><td>' + o.total + '</td><td>' + o.validated + '</td><td>' +
            (o.mapping_issues || []).map(function (i) { return esc(i.mapping + ': ' + i.message); }).join('<br>') +
            '</td></tr>';
    });
    document.getElementById('orders').innerHTML = rows;
}

function selected() {
    var ids = [];
    document.querySelectorAll('#orders input:checked').forEach(function (c) { ids.push(c.getAttribute('data-id')); });
    return ids;
}

// A list of orders replaces the table.
function listed(msg) {
    var r = parse(msg);
    if (!r || !r.Success) return;
    orders = {};
    r.Payload.forEach(function (o) { orders[o.order_id] = o; });
    render();
}

// After a download the validate flag asks for all orders to be validated right away.
function downloaded(msg) {
    listed(msg);
    var r = parse(msg);
    if (r && r.Success && r.Flags && r.Flags.validate) validate(Object.keys(orders));
}

// One order updates its row.
function row(msg) {
    var r = parse(msg);
    if (r && r.Success && r.Payload.order_id) {
        orders[r.Payload.order_id] = r.Payload;
        render();
    }
}

// Messages of validation and import: an order for its row, REMOVE <orderId> drops a row, IMPORT
// goes on to import the validated orders, DONE ends the batch.
function stream(msg, ids) {
    if (msg === 'IMPORT') call('importOrdersAsync', [JSON.stringify(ids)], stream);
    else if (msg === 'DONE') show('orders', 'finished');
    else if (typeof msg === 'string' && msg.indexOf('REMOVE ') === 0) {
        delete orders[msg.substring(7)];
        render();
    } else row(msg);
}

function validate(ids) {
    call('validateOrdersAsync', [JSON.stringify(ids)], function (msg) { stream(msg, ids); });
}

// Customer and tax answers tell whether the order list has changed.
function changed(msg) {
    var r = parse(msg);
    if (r && r.Success && r.Payload.RefreshOrders) call('loadCachedOrdersAsync', [], listed);
}

CefSharp.BindObjectAsync('webGuiService').then(function () { call('loadCachedOrdersAsync', [], listed); });
