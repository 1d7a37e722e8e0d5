document.documentElement.className = 'default';
