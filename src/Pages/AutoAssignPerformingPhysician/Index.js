// The auto-assign rules table: filled from the page's List handler by the form's filters, with
// Add, Edit and Delete per the user's permissions.
$(function () {
    var table = $('#AutoAssignPerformingPhysicianTable');
    var form = $('#autoAssignForm');
    var addEditUrl = '/AutoAssignPerformingPhysician/AddEdit/Index';

    function cell(text) {
        return $('<td>').text(text || '');
    }

    function load() {
        $.getJSON('/AutoAssignPerformingPhysician/Index?handler=List', form.serialize(), function (rules) {
            var body = $('<tbody>');
            rules.forEach(function (rule) {
                var actions = $('<td>');
                if (hasAutoAssignPerformingPhysicianEditPermission) {
                    $('<button type="button" class="btn btn-sm btn-primary me-1 edit">Edit</button>')
                        .on('click', function () { pacs.openModal(addEditUrl + '?Id=' + rule.id, load); })
                        .appendTo(actions);
                }
                if (hasAutoAssignPerformingPhysicianDeletePermission) {
                    $('<button type="button" class="btn btn-sm btn-danger delete">Delete</button>')
                        .on('click', function () { remove(rule.id); })
                        .appendTo(actions);
                }
                $('<tr>').append(cell(rule.branchName), cell(rule.modalityGroupName),
                    cell($('#dayOfWeek option[value="' + rule.dayOfWeek + '"]').text()),
                    cell(rule.firstAssignedName), cell(rule.secondAssignedName), cell(rule.thirdAssignedName), actions)
                    .appendTo(body);
            });
            var head = $('<thead><tr></tr></thead>');
            [$('label[for=branchId]').text(), $('label[for=modalityId]').text(), $('label[for=dayOfWeek]').text(),
                'First reader', 'Second reader', 'Third reader', ''].forEach(function (title) {
                $('<th>').text(title).appendTo(head.find('tr'));
            });
            table.empty().append(head, body);
        });
    }

    function remove(id) {
        if (!confirm('Delete this rule?')) {
            return;
        }
        $.post('/AutoAssignPerformingPhysician/Index?handler=Delete',
            { id: id, __RequestVerificationToken: $('input[name=__RequestVerificationToken]').val() })
            .done(load)
            .fail(function (answer) { alert(answer.responseText || answer.statusText); });
    }

    $('#btnSearch').on('click', load);
    $('#btnClear').on('click', function () {
        form[0].reset();
        load();
    });
    $('#btnAdd').on('click', function () { pacs.openModal(addEditUrl, load); });
    load();
});
