// The report editor: opens the WOPI client's editor in a frame by posting office_form into it,
// and shows the templates button to those who may view templates.
$(function () {
    var frame = document.createElement('iframe');
    frame.id = 'office_frame';
    frame.name = 'office_frame';
    frame.setAttribute('allowfullscreen', 'true');
    document.getElementById('frameholder').appendChild(frame);
    document.getElementById('office_form').submit();

    if (!hasCanViewTemplatesPermission) {
        return;
    }
    var templatesModal;
    $('#templates').css('display', '').on('click', function (e) {
        e.preventDefault();
        if (templatesModal) {
            templatesModal.show();
            return;
        }
        $.get('/Reporting/Templates/ViewTemplatesModal', function (html) {
            var modal = $('<div></div>').html(html).appendTo('body').find('.modal')[0];
            templatesModal = new bootstrap.Modal(modal);
            templatesModal.show();
        });
    });
});
