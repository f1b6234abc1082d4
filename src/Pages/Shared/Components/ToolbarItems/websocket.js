// Notification push is outside this program's scope; the widget names this file, so it stays empty.
