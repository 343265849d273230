// The page behaviour of the whole site, in plain JavaScript.
function post(url, data) {
    return fetch(url, { method: 'POST', body: new URLSearchParams(data) }).then(function (r) { return r.text(); });
}

// A username is checked with Default1/validate as it is typed; the form is held back while it is taken.
document.querySelectorAll('form.check-name').forEach(function (form) {
    var msg = form.querySelector('.msg');
    function check() {
        return post('/Default1/validate', { name: form.username.value }).then(function (answer) {
            msg.textContent = answer === '0' ? '' : 'This username is taken.';
            return answer === '0';
        });
    }
    form.username.addEventListener('input', check);
    form.addEventListener('submit', function (e) {
        e.preventDefault();
        check().then(function (free) { if (free) form.submit(); });
    });
});

var login = document.getElementById('login');
if (login) login.addEventListener('submit', function (e) {
    e.preventDefault();
    post('/Default1/login', { us: login.us.value, pass: login.pass.value }).then(function (answer) {
        if (answer === '1') location.reload();
        else login.querySelector('.msg').textContent = 'Wrong username or password.';
    });
});

var logout = document.getElementById('logout');
if (logout) logout.addEventListener('click', function (e) {
    e.preventDefault();
    fetch('/Default1/logout').then(function () { location.reload(); });
});
