// The toolbar's download icon opens the download status panel.
$(function () {
    $('#downloadStatusBtn').css('cursor', 'pointer').on('click', function () {
        $('#downloadStatus').css('display', '');
        bootstrap.Offcanvas.getOrCreateInstance(document.getElementById('downloadStatus')).show();
    });
});
