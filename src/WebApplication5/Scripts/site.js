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

var user = document.body.dataset.user;
function getJson(url) {
    return fetch(url).then(function (r) { return r.json(); });
}
function getText(url) {
    return fetch(url).then(function (r) { return r.text(); });
}
function esc(s) {
    return String(s == null ? '' : s).replace(/[&<>"']/g, function (c) { return '&#' + c.charCodeAt(0) + ';'; });
}

// Up and down buttons: .vote holds the URLs that vote (data-up, data-down) and read the points (data-points).
// Both vote actions answer 0 (vote added), 1 (vote taken back) or 2 (vote turned over).
function voteBox(up, down, points, value, state) {
    if (!user) return '<span class="points">' + value + '</span> points';
    return '<span class="vote" data-up="' + esc(up) + '" data-down="' + esc(down) + '" data-points="' + esc(points) + '">' +
        '<button class="up' + (state === 1 ? ' on' : '') + '">&#9650;</button> <span class="points">' + value + '</span> points ' +
        '<button class="down' + (state === -1 ? ' on' : '') + '">&#9660;</button></span>';
}
document.addEventListener('click', function (e) {
    var button = e.target.closest('.vote button');
    if (!button) return;
    var box = button.parentNode, kind = button.classList.contains('up') ? 'up' : 'down';
    getText(box.dataset[kind]).then(function (answer) {
        box.querySelector('.up').classList.toggle('on', kind === 'up' && answer !== '1');
        box.querySelector('.down').classList.toggle('on', kind === 'down' && answer !== '1');
        return getText(box.dataset.points);
    }).then(function (points) { box.querySelector('.points').textContent = points; });
});

// A post as the feeds, the search and the profile pages show it; state is 1 for the user's up vote, -1 for a down vote.
function renderPost(p, state) {
    var name = encodeURIComponent(p.postName);
    return '<article class="post" data-id="' + p.postId + '">' +
        '<a href="/Posts/view?name=' + name + '"><img src="/images/posts/' + name + '" alt="" /></a>' +
        '<p class="caption">' + esc(p.caption) + '</p>' +
        '<p>by <a class="author" href="/Home/posts?usr=' + encodeURIComponent(p.FK_username) + '">' + esc(p.FK_username) + '</a> &middot; ' +
        voteBox('/Default1/upvote?postName=' + name, '/Default1/downvote?postName=' + name,
            '/Default1/pointchange?postId=' + p.postId, p.points, state) +
        ' &middot; <a href="/Posts/view?name=' + name + '">' + p.comments + ' comments</a></p></article>';
}

// Feeds load page by page from data-source; a search hands its posts in data-posts.
var myVotes = user ? Promise.all([getJson('/Default1/getMatches'), getJson('/Default1/getUnlikes')]) : Promise.resolve([[], []]);
document.querySelectorAll('.feed').forEach(function (feed) {
    var page = 0, size = 10, more = document.createElement('button');
    function show(items) {
        return myVotes.then(function (votes) {
            items.forEach(function (p) {
                if (Array.isArray(p)) p = p[0];
                if (feed.querySelector('[data-id="' + p.postId + '"]')) return;
                var voted = function (v) { return v.FK_postName === p.postName; };
                feed.insertAdjacentHTML('beforeend', renderPost(p, votes[0].some(voted) ? 1 : votes[1].some(voted) ? -1 : 0));
            });
        });
    }
    function load() {
        getJson(feed.dataset.source + '&pageIndex=' + page++ + '&pageSize=' + size).then(function (items) {
            show(items).then(function () {
                if (items.length < size) more.remove();
                if (!feed.children.length) feed.textContent = 'Nothing to show yet.';
            });
        });
    }
    if (feed.dataset.posts) return show(JSON.parse(feed.dataset.posts));
    more.textContent = 'More';
    more.onclick = load;
    feed.after(more);
    load();
});

// The post page: the user's own votes on the post come from Posts/isLike and isDislike.
document.querySelectorAll('.post-vote').forEach(function (box) {
    getText(box.dataset.isUp).then(function (n) { box.querySelector('.up').classList.toggle('on', n !== '0'); });
    getText(box.dataset.isDown).then(function (n) { box.querySelector('.down').classList.toggle('on', n !== '0'); });
});

var commentForm = document.getElementById('comment');
if (commentForm) commentForm.addEventListener('submit', function (e) {
    e.preventDefault();
    post('/Posts/addComment', { content: commentForm.content.value, postName: commentForm.postName.value }).then(function () { location.reload(); });
});

// The steps of a forgotten password: an answer of 0 is refused, anything else goes on to the next page.
document.querySelectorAll('form.step').forEach(function (form) {
    form.addEventListener('submit', function (e) {
        e.preventDefault();
        post(form.dataset.action, new FormData(form)).then(function (answer) {
            if (answer === '0') form.querySelector('.msg').textContent = form.dataset.refused;
            else location = form.dataset.next;
        });
    });
});
